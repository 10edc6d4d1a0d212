/*
 * Models a round sprite that moves by rotating a forward step of 3 pixels through its Direction,
 * with two bounding circles that follow its position. The isActive value chooses the motion in
 * Update: positive values drive straight ahead, 0 down to -80 hold still, and values below -80
 * steer toward Destination with a small random wobble. Draw always places the sprite at the
 * viewport centre, drawing a black copy 5 pixels down and to the right first as a shadow.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonsterWisp
{
    class CircleObject
    {
        public Texture2D[] objectTexture;

        public Vector2 Position;  //Object position

        public float Direction;  //Object rotation

        public Color Color;
        public BoundingCircle Boundary;

        public BoundingCircle Boundary2;

        
        public int Frame;
        public int numberFrames;

        public int isActive;

        public Vector2 Destination;

        public string colorCode;

        public int Radius
        {
            // Half the width of the first frame, which also serves as the drawing origin on both
            // axes.
            get { return objectTexture[0].Width / 2; }
        }

        System.Random random;

        public void Initialize(Texture2D[] texture, Vector2 position, Color color)
        {

            // The frame references are copied into a new array, so later changes to the caller's
            // array do not reach this object.
            numberFrames = texture.Length;
            objectTexture = new Texture2D[numberFrames];
            for (int i=0; i<numberFrames; i++)
            {
                objectTexture[i] = texture[i];
            }
            Position = position;
            Color = color;
            Frame = 0;

            Boundary = new BoundingCircle();
            Boundary.Center = Position;

            Boundary.Radius = Radius;

            Boundary2 = new BoundingCircle();
            Boundary2.Center = Position;

            Boundary2.Radius = Radius;

            Direction = 0;

            // Starting at 0 keeps the object still until isActive is changed.
            isActive = 0;

            Destination = Position;

            colorCode = "000";

            random = new System.Random();
            
        }

        public void Initialize(Texture2D[] texture, Vector2 position, Color color, string code)
        {
            Initialize(texture, position, color);
            colorCode = code;
        }

        public void Update(GameTime gameTime)
        {
            float forward = -3f;
            //reset movement values to deal with collisions with walls and flowers
            if (isActive <= 0 && isActive >= -80)
                forward = 0;

            //helps make the object move around as if it is cycling between a maze
            if (isActive < -80)
            {
                if (Position != Destination)
                {
                    // With forward negative, the step (0, forward) rotated by this angle points
                    // along Destination - Position, so the object heads straight at its target.
                    Direction = (float)Math.Atan2((Destination - Position).X, -(Destination - Position).Y);
                    
                    // Adds between -0.125 and about 0.124 radians.
                    Direction += random.Next( -100, 100)/800f; //random wobble to simulate circling through a maze

                    // Within 3 pixels the step shrinks to the remaining distance, so an object 2
                    // pixels away moves exactly 2 and lands on the target apart from the wobble.
                    if ((Destination - Position).Length() < 3)
                        forward = -(Destination - Position).Length();
                }
                else
                    forward = 0;
            }


            Matrix rotationMatrix = Matrix.CreateRotationZ(Direction);

            //update movement
            Position += Vector2.Transform(new Vector2(0, forward), rotationMatrix);
            Boundary.Center = Position;
            Boundary2.Center = Position;
        }

        public void Draw(SpriteBatch spriteBatch, Viewport viewport, float scale)
        {
            //drew circle slightly offset first to make circle look all 3D like (and fit the color theme)

            spriteBatch.Draw(objectTexture[Frame],
                 new Vector2(viewport.Width / 2 + 5, viewport.Height / 2+5),
                null, Microsoft.Xna.Framework.Color.Black,
                Direction,
                new Vector2(Radius, Radius), scale, SpriteEffects.None, 0);

            //draw circle with its actual position
            spriteBatch.Draw(objectTexture[Frame],
                new Vector2(viewport.Width / 2, viewport.Height / 2),
                null, Color,
                Direction,
                new Vector2(Radius, Radius), scale, SpriteEffects.None, 0);
        }
    }
}
