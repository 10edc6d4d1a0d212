using Microsoft.Xna.Framework;

namespace MonsterWisp
{
    /// <summary>
    /// Flower on a vine, animating between open (frame 0) and closed (frame 8). Its tip collision
    /// circle moves with the current frame.
    /// </summary>
    class Flower
    {
        public Color Color;
        public Vector2 startPoint;

        /// <summary>
        /// The angle of the vine the flower grows on - used to place tip bounding circle accurately
        /// </summary>
        public float Angle;

        /// <summary>
        /// Yes = flower is closed
        /// </summary>
        public bool IsClosed;

        /// <summary>
        /// Corresponds to flower picture and closed status
        /// </summary>
        public int Frame;

        /// <summary>
        /// Records miliseconds since the last update to create 3 frames a second animation cycle
        /// </summary>
        private int flowerElapsedTime;

        /// <summary>
        /// Yes = flower is reflecting to the right
        /// </summary>
        public bool IsReflect;

        /// <summary>
        /// Bounding circle surrounding base of the flower
        /// </summary>
        public BoundingCircle baseBoundingCircle; 

        /// <summary>
        /// Bounding circle surrounding tip of the flower
        /// </summary>
        public BoundingCircle tipBoundingCircle;

        /// <summary>
        /// Used to catch the number of the flower at one point in the code, to be used in list sorting 
        /// when both flowers are at the same position
        /// </summary>
        public int flowerNumber;

        public string colorCode;

        /// <summary>
        /// Initialize starting flower settings
        /// </summary>
        /// <param name="position">Starting position for flower</param>
        /// <param name="angle">Angle the flower is growing on</param>
        /// <param name="closed">Open or closed at level start</param>
        /// <param name="color">Color of flower</param>
        /// <param name="reflect">Is it reflecting to the right or is it smooth at level start</param>
        /// <param name="number">Number of the flower for list sorting</param>
        public void Initialize(Vector2 position, float angle, bool closed, Color color, bool reflect, int number, string code)
        {
            Color = color;
            startPoint = position;
            Angle = angle;
            IsClosed = closed;
            IsReflect = reflect;
            Frame = 0;
            flowerElapsedTime = 0;
            baseBoundingCircle = new BoundingCircle();
            baseBoundingCircle.Center = startPoint;
            // The tip circle starts at the base point. It only moves to the vine end on the first
            // animation tick, after more than 333 ms.
            baseBoundingCircle.Radius = 140;
            tipBoundingCircle = new BoundingCircle();
            tipBoundingCircle.Radius = 13;
            tipBoundingCircle.Center = startPoint;
            flowerNumber = number;
            colorCode = code;
        }

        /// <summary>
        /// Update the flower
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            // Milliseconds are truncated per update: 16.67 ms adds 16, so a tick needs 21 updates
            // (336).
            flowerElapsedTime += (int)gameTime.ElapsedGameTime.TotalMilliseconds;

            //Check to see if the flower needs to be animated
            if (flowerElapsedTime > 333)
            {
                //If flower is closing and has not reached the last frame continue to animate
                if (Frame < 8 && IsClosed)
                    Frame = (Frame + 1) % 9;

                //If flower is opening and has not reached the first frame continue to animate
                if (Frame > 0 && !IsClosed)
                {
                    //If coming out of the fully closed frame, skip back to frame 7
                    if (Frame == 8)
                        Frame--;

                    Frame--;
                }


                Matrix rotationMatrix = Matrix.CreateRotationZ(Angle);

                int reflect = 1;

                // Mirrors only the horizontal offset of the tip. Angle then rotates the result
                // around startPoint.
                if (IsReflect)
                    reflect = -1;

                Vector2 tipBoundingCircleLocator;
                //Set the position of the end of the vine to be used in updateing the tipBoundinCircle's center point
                switch (Frame)
                {
                    case 0:
                        tipBoundingCircleLocator = new Vector2(-47, -2);
                        break;
                    case 1:
                        tipBoundingCircleLocator = new Vector2(-47, -20);
                        break;
                    case 2:
                        tipBoundingCircleLocator = new Vector2(-47, -50);
                        break;
                    case 3:
                        tipBoundingCircleLocator = new Vector2(-49, -66);
                        break;
                    case 4:
                        tipBoundingCircleLocator = new Vector2(-32, -82);
                        break;
                    case 5:
                        tipBoundingCircleLocator = new Vector2(-15, -98);
                        break;
                    case 7:
                        tipBoundingCircleLocator = new Vector2(15, -98);
                        break;
                    default:
                        tipBoundingCircleLocator = new Vector2(0, -98);
                        break;
                }

                tipBoundingCircleLocator.X = tipBoundingCircleLocator.X * reflect;

                //update bounding circles position
                tipBoundingCircle.Center = startPoint + Vector2.Transform(tipBoundingCircleLocator, rotationMatrix);

                //reset elapsedTime for next flower animation update cycle
                flowerElapsedTime = 0;

            }
        }

        /// <summary>
        /// no draw method is necessary because draw is activated in the GameplayScreen and because mulitple similar filtered flower
        /// are present in the list, cannot do point to point correlation.
        /// </summary>
        public void Draw()
        {

        }
    }
}
