/*
 * Plays an intro logo animation, with all timing counted in Update calls. The image grows linearly
 * in scale while its opacity rises to a peak and falls. After 150 updates, the frame index steps
 * through nine textures. When it passes the last one, the screen adds a PressStartScreen and
 * exits. Draw paints the current frame centered on black.
 */
using System;
using System.Linq;

namespace MonsterWisp
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;

    class LogoScreen : GameScreen
    {
        private ContentManager content;

        /// <summary>
        /// The three menu frames are repeated three times, so stepping Frame by one plays the
        /// three-frame cycle three times over.
        /// </summary>
        private Texture2D[] backgroundTexture = new Texture2D[9];

        private int Count = 0, Frame = 0, Time = 0;
        private float Scale = .5f, Opacity = 0f;

        public LogoScreen()
        {
        }

        /// <summary>
        /// This is called when the screen gets activated, when it first
        /// gets added to the screen manager, or the Game is resumed after
        /// having been suspended.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture[0] = content.Load<Texture2D>("Menus/Frame1");
            backgroundTexture[1] = content.Load<Texture2D>("Menus/Frame2");
            backgroundTexture[2] = content.Load<Texture2D>("Menus/Frame3");
            backgroundTexture[3] = content.Load<Texture2D>("Menus/Frame1");
            backgroundTexture[4] = content.Load<Texture2D>("Menus/Frame2");
            backgroundTexture[5] = content.Load<Texture2D>("Menus/Frame3");
            backgroundTexture[6] = content.Load<Texture2D>("Menus/Frame1");
            backgroundTexture[7] = content.Load<Texture2D>("Menus/Frame2");
            backgroundTexture[8] = content.Load<Texture2D>("Menus/Frame3");

            base.LoadContent();
        }

        /// <summary>
        /// Advances the logo animation and moves on to the press start screen when it ends.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            Count++;
            Time++;
            // Count rises from the very first update, so the first frame advance comes at update
            // 151. Later advances come every 26 updates, because Count resets to 0.
            if (Time > 150)
            {
                if (Count > 25)
                {
                    Frame++;
                    Count = 0;
                }
            }
            // Frame passes 8 after nine advances, at update 151 + 8×26 = 359.
            if (Frame > 8)
            {
                ScreenManager.AddScreen(new PressStartScreen(), null);
                ExitScreen();
            }
            // Scale grows by 0.25 every 175 updates from 0.5, so it is 0.75 at update 175 and 1.0
            // at update 350.
            Scale = (.75f - .5f) / (175);
            Scale = Scale * Time + .5f;
            
            //this is taken from the Y=MX+B equation
            Opacity = -(1f - 0f) / (175);
            // The absolute value makes a tent shape: opacity is 0 at update 0, peaks at 1 at
            // update 175, and is back to 0 at update 350.
            Opacity = Opacity * Math.Abs(Time - 175) + 1f;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            // Clear the background to black.
            ScreenManager.FadeBackBufferToBlack(1f);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            spriteBatch.Begin();

            // The origin is half the first texture's size, so the frame is centered on the
            // viewport center and scales about its middle.
            spriteBatch.Draw(backgroundTexture[Frame],
                new Vector2(viewport.Width, viewport.Height)/2,
                null, Color.White * Opacity, 0, new Vector2(backgroundTexture[0].Width, backgroundTexture[0].Height)/2,
                Scale, SpriteEffects.None, 0);

            spriteBatch.End();

        }
    }
}
