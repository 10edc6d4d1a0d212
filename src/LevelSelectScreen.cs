/*
 * Level chooser with one menu entry whose text names the current level. LoadContent replaces
 * ScreenManager.highScores with the saved copy when a save file exists. HandleInput steps the
 * level through 1 to highScores.Count, then passes up, down, select and cancel to MenuScreen.
 * Selecting the entry exits every screen and loads gameplay for that level. Draw reads stars and
 * best score at index level minus one.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MonsterWisp
{
    /// <summary>
    /// Shows one level at a time with its stars and best score. Right and Left step through the
    /// levels, wrapping; select starts the level and cancel returns to the main menu.
    /// </summary>
    class LevelSelectScreen : MenuScreen
    {
        private ContentManager content;
        private Texture2D backgroundTexture;
        private Texture2D star;
        private MenuEntry levelEntry;
        /// <summary>
        /// One-based level number kept in 1 to highScores.Count; the array lookups in Draw subtract
        /// one.
        /// </summary>
        private int level = 1;

        public LevelSelectScreen()
        {
            levelEntry = new MenuEntry("Level 1");
            // MenuScreen's select raises this event on the only entry, index 0.
            levelEntry.Selected += PlayLevelEntrySelected;
            MenuEntries.Add(levelEntry);
        }

        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture = content.Load<Texture2D>("Menus/MainMenu");
            star = content.Load<Texture2D>("Menus/Star");

            // Scores saved by ScoreScreen are read back from the save device.
            if (Global.SaveDevice != null && Global.SaveDevice.IsReady &&
                Global.SaveDevice.FileExists(Global.containerName, Global.fileName_game))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(HighScores));
                // Deserialized inside the load callback; without a ready device or an existing
                // file, the current highScores stay in place.
                Global.SaveDevice.Load(Global.containerName, Global.fileName_game, delegate(Stream stream)
                {
                    ScreenManager.highScores = (HighScores)serializer.Deserialize(stream);
                });
            }

            base.LoadContent();
        }

        public override void UnloadContent()
        {
            content.Unload();
        }

        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // Needs at least one level, since both steps below take a remainder by count.
            int count = ScreenManager.highScores.Count;

            if (input.IsLevelUp(ControllingPlayer))
                level = level % count + 1;
            if (input.IsLevelDown(ControllingPlayer))
                level = (level + count - 2) % count + 1;
            levelEntry.Text = "Level " + level;

            base.HandleInput(input, gameTime);
        }

        /// <summary>
        /// Starts the level as ScoreScreen's replay does.
        /// </summary>
        void PlayLevelEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            // Starts gameplay with the level number shown when the entry was selected.
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new GameplayScreen(level));
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            int stars = ScreenManager.highScores.stars[level - 1];
            string best = "Best Score: " + ScreenManager.highScores.highScores[level - 1];

            spriteBatch.Begin();

            spriteBatch.Draw(backgroundTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), Color.White);

            // Three stars 60 pixels apart at quarter scale, gold up to the stars earned.
            for (int i = 0; i < 3; i++)
                spriteBatch.Draw(star, new Vector2(viewport.Width / 2 + 60 * (i - 1), viewport.Height / 2), null, stars > i ? Color.Gold : Color.White, 0,
                    new Vector2(star.Width / 2, star.Height / 2), .25f, SpriteEffects.None, 1);

            // Centres the best-score text across the screen, 60 pixels below the stars' centre
            // line.
            ScreenManager.DrawString(spriteBatch, best, new Vector2((viewport.Width - ScreenManager.GetWidth(best, FontSize)) / 2, viewport.Height / 2 + 60), FontSize, Color.White);

            spriteBatch.End();

            // Called after End because MenuScreen.Draw opens its own Begin; it draws the level
            // entry over the background.
            base.Draw(gameTime);
        }
    }
}
