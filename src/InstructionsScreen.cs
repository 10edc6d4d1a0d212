/*
 * Tutorial pager that loads a background, a B-button icon and seven tip images, and keeps the
 * index of the one shown. HandleInput moves that index with select, Right and Left. Other input
 * passes to MenuScreen, whose cancel exits the screen. Draw paints the background, the current
 * page centred, and a Back prompt.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MonsterWisp
{
    /// <summary>
    /// Shows the tutorial's tip images one at a time. Select or Right shows the next, Left the
    /// previous; cancel, or select on the last page, returns to the main menu.
    /// </summary>
    class InstructionsScreen : MenuScreen
    {
        private ContentManager content;
        private Texture2D backgroundTexture;
        private Texture2D bButton;
        /// <summary>
        /// Filled in order in LoadContent; page indexes it and stays between 0 and 6.
        /// </summary>
        private Texture2D[] pages = new Texture2D[7];
        private int page = 0;

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture = content.Load<Texture2D>("Menus/MainMenu");
            bButton = content.Load<Texture2D>("ButtonB64");
            pages[0] = content.Load<Texture2D>("TipBoxes/TextBoxMission");
            pages[1] = content.Load<Texture2D>("TipBoxes/TextBoxVines");
            pages[2] = content.Load<Texture2D>("TipBoxes/TextBoxWisps");
            pages[3] = content.Load<Texture2D>("TipBoxes/TextBoxDropWisp");
            pages[4] = content.Load<Texture2D>("TipBoxes/TextBoxBugs");
            pages[5] = content.Load<Texture2D>("TipBoxes/TextBoxButterflys");
            pages[6] = content.Load<Texture2D>("TipBoxes/TextBoxEnd");
            // Setting this here stops GameScreen.Update from giving its default. A 1200-pixel-wide
            // title-safe area gives 40.
            FontSize = (int)Math.Floor(ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Width / 30f);

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void HandleInput(InputState input, GameTime gameTime)
        {
            PlayerIndex playerIndex;

            // Select and Right both advance. Because the branches exclude each other, base input
            // (cancel, up, down) runs only on updates with none of these three.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex) || input.IsLevelUp(ControllingPlayer))
            {
                // On the last page, index 6, moving on closes the screen instead of going past the
                // array.
                if (page == pages.Length - 1)
                    ExitScreen();
                else
                    page++;
            }
            else if (input.IsLevelDown(ControllingPlayer))
            {
                // Left on the first page does nothing; pages do not wrap.
                if (page > 0)
                    page--;
            }
            else
                base.HandleInput(input, gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Texture2D texture = pages[page];

            spriteBatch.Begin();

            spriteBatch.Draw(backgroundTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), Color.White);
            // Centres the page at half the viewport minus half the texture: a 1280x720 viewport
            // and an 800x400 page give (240, 160).
            spriteBatch.Draw(texture, new Vector2(viewport.Width, viewport.Height) / 2 - new Vector2(texture.Width, texture.Height) / 2, Color.White);

            // The Back prompt sits as on the credits screen.
            spriteBatch.Draw(bButton, new Vector2(viewport.TitleSafeArea.Right - 5.5f * FontSize, viewport.TitleSafeArea.Bottom - FontSize), null, Color.White, 0, new Vector2(0, 10), FontSize / 60f, SpriteEffects.None, 0);
            // The icon is drawn 1.5 FontSize left of this text at scale FontSize/60, so at
            // FontSize 60 it appears at its own size.
            ScreenManager.DrawString(spriteBatch, "Back", new Vector2(viewport.TitleSafeArea.Right - 4 * FontSize, viewport.TitleSafeArea.Bottom - FontSize), FontSize, Color.White);

            spriteBatch.End();
        }
    }
}
