/*
 * Popup over gameplay that keeps the level number so it can restart that level. Resume exits only
 * this popup. Restart and quit exit every screen and go through LoadingScreen. End Level leaves a
 * flag on ScreenManager for gameplay to read. Draw dims what lies beneath before the entries are
 * drawn.
 */
using Microsoft.Xna.Framework;

namespace MonsterWisp
{
    /// <summary>
    /// Popup menu over the dimmed game: resume, restart the level, end it early or quit to the
    /// main menu. Cancel resumes.
    /// </summary>
    class PauseMenuScreen : MenuScreen
    {
        int level;

        public PauseMenuScreen(int level)
        {
            this.level = level;
            // Marks the screen as a popup so the screens under it are not treated as covered.
            IsPopup = true;

            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game");
            MenuEntry restartLevelMenuEntry = new MenuEntry("Restart Level");
            MenuEntry endLevelMenuEntry = new MenuEntry("End Level");
            MenuEntry quitGameMenuEntry = new MenuEntry("Quit to Main Menu");

            // Uses MenuScreen's event-shaped OnCancel, so Resume acts exactly like cancel.
            resumeGameMenuEntry.Selected += OnCancel;
            restartLevelMenuEntry.Selected += RestartLevelMenuEntrySelected;
            endLevelMenuEntry.Selected += EndLevelMenuEntrySelected;
            quitGameMenuEntry.Selected += QuitGameMenuEntrySelected;

            MenuEntries.Add(resumeGameMenuEntry);
            MenuEntries.Add(restartLevelMenuEntry);
            MenuEntries.Add(endLevelMenuEntry);
            MenuEntries.Add(quitGameMenuEntry);
        }

        void RestartLevelMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new GameplayScreen(level));
        }

        /// <summary>
        /// GameplayScreen.LevelEnds sees the flag once the game has the focus again.
        /// </summary>
        void EndLevelMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.EndLevelEarly = true;
            ExitScreen();
        }

        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            LoadingScreen.Load(ScreenManager, false, ControllingPlayer, new MainMenuScreen());
        }

        public override void Draw(GameTime gameTime)
        {
            // Dims at two-thirds strength before base.Draw, so the entries drawn after it are not
            // dimmed.
            ScreenManager.FadeBackBufferToBlack(2f / 3);

            base.Draw(gameTime);
        }
    }
}
