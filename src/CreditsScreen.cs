/*
 * Shows the credits screen. LoadContent loads three background frames and a B-button icon, and
 * sets the font size from the title-safe width. Draw cycles the background frames, then draws a
 * "Back" prompt and three centered credit lines. UnloadContent releases everything loaded through
 * the content manager.
 */
using System;

namespace MonsterWisp
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    class CreditsScreen : MenuScreen
    {
        private ContentManager content;
        private Texture2D bButton;
        private Texture2D[] backgroundTexture = new Texture2D[3];
        /// <summary>
        /// Count and Frame advance inside Draw, not in an update step, so the animation speed
        /// follows the draw rate.
        /// </summary>
        private int Count = 0;
        private int Frame = 0;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CreditsScreen()
        {
        }


        /// <summary>
        /// This is called when the screen gets activated, when it first
        /// gets added to the screen manager, or the Game is resumed after
        /// having been suspended.
        /// </summary>
        public override void LoadContent()
        {
            if(content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture[0] = content.Load<Texture2D>("Menus/Frame1");
            backgroundTexture[1] = content.Load<Texture2D>("Menus/Frame2");
            backgroundTexture[2] = content.Load<Texture2D>("Menus/Frame3");
            bButton = content.Load<Texture2D>("ButtonB64");
            // A 1200-pixel safe width gives floor(40) = 40; the icon, text offsets and line
            // spacing below all scale from this value.
            FontSize = (int)Math.Floor(ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Width / 30f);

            base.LoadContent();
        }

        /// <summary>
        /// Unload the credits' graphics content.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        /// <summary>
        /// Draws the animated background and the credits.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            Count++;
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            
            spriteBatch.Begin();

            // Count resets to 0 only after it exceeds 30, so the frame changes every 31 draws;
            // modulo 3 keeps Frame within the three loaded textures.
            if (Count > 30)
            {
                Frame = (Frame + 1) % 3;
                Count = 0;
            }

            // The origin at the texture's bottom center pins the image to the safe area's bottom
            // edge at mid-screen. The scale makes its height two-thirds of the safe-area height: a
            // 720-pixel safe area and a 600-pixel texture give 0.8.
            spriteBatch.Draw(backgroundTexture[Frame],
                new Vector2(viewport.Width / 2, viewport.TitleSafeArea.Bottom),
                null, Color.White, 0, new Vector2(backgroundTexture[Frame].Width / 2, backgroundTexture[Frame].Height), viewport.TitleSafeArea.Height * 2f / 3f / backgroundTexture[Frame].Height, SpriteEffects.None, 0);

            // A FontSize of 60 draws the icon at native size, and it sits 1.5 font sizes left of
            // the "Back" text.
            spriteBatch.Draw(bButton, new Vector2(viewport.TitleSafeArea.Right - 5.5f * FontSize, viewport.TitleSafeArea.Bottom - FontSize), null, Color.White, 0, new Vector2(0, 10), FontSize / 60f, SpriteEffects.None, 0);
            ScreenManager.DrawString(spriteBatch, "Back", new Vector2(viewport.TitleSafeArea.Right - 4 * FontSize, viewport.TitleSafeArea.Bottom - FontSize), FontSize, Color.White);

            // Each line is centered by subtracting its measured width from the viewport width.
            // Lines step down by FontSize plus 20 pixels.
            ScreenManager.DrawString(spriteBatch, "Game Design: Sam Porter",
                new Vector2((viewport.Width - ScreenManager.GetWidth("Game Design: Sam Porter", FontSize))/2, viewport.TitleSafeArea.Y),
                FontSize, Color.White);

            ScreenManager.DrawString(spriteBatch, "Artistic Director: Sam Porter",
                new Vector2((viewport.Width - ScreenManager.GetWidth("Artistic Director: Sam Porter", FontSize))/2, viewport.TitleSafeArea.Y + FontSize + 20),
                FontSize, Color.White);

            ScreenManager.DrawString(spriteBatch, "Lead Programmer: Jordan Reed",
                new Vector2((viewport.Width - ScreenManager.GetWidth("Lead Programmer: Jordan Reed", FontSize))/2, viewport.TitleSafeArea.Y + FontSize * 2 + 40),
                FontSize, Color.White);

            spriteBatch.End();

        }
    }
}
