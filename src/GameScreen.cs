using System;
using Microsoft.Xna.Framework;

namespace MonsterWisp
{
    /// <summary>
    /// A layer of the game that the ScreenManager updates, gives input to and draws. A screen has
    /// no transitions: it is either Active or Hidden, and leaving removes it at once.
    /// </summary>
    public abstract class GameScreen
    {
        #region Properties

        /// <summary>
        /// A popup leaves the screens beneath it uncovered.
        /// </summary>
        public bool IsPopup { get; protected set; }

        public ScreenState ScreenState { get; protected set; }

        /// <summary>
        /// Set to leave: the screen is removed on its next Update. AddScreen clears it.
        /// </summary>
        public bool IsExiting { get; set; }

        /// <summary>
        /// True while no other screen has the focus and this one is shown.
        /// </summary>
        public bool IsActive
        {
            get { return !otherScreenHasFocus && ScreenState == ScreenState.Active; }
        }

        bool otherScreenHasFocus;

        public ScreenManager ScreenManager { get; internal set; }

        /// <summary>
        /// The player whose input this screen reads, or null for any player.
        /// </summary>
        public PlayerIndex? ControllingPlayer { get; internal set; }

        /// <summary>
        /// Text size in pixels. Screens that leave it 0 get a fourteenth of the title-safe height.
        /// </summary>
        public int FontSize;

        #endregion

        #region Initialization

        public virtual void LoadContent() { }

        public virtual void UnloadContent() { }

        #endregion

        #region Update and Draw

        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            this.otherScreenHasFocus = otherScreenHasFocus;

            if (IsExiting)
            {
                ScreenManager.RemoveScreen(this);
                return;
            }

            ScreenState = coveredByOtherScreen ? ScreenState.Hidden : ScreenState.Active;

            if (FontSize == 0)
                FontSize = (int)Math.Floor(ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Height / 14f);
        }

        public virtual void HandleInput(InputState input, GameTime gameTime) { }

        public virtual void Draw(GameTime gameTime) { }

        #endregion

        /// <summary>
        /// Removes the screen from the screen manager at once.
        /// </summary>
        public void ExitScreen()
        {
            ScreenManager.RemoveScreen(this);
        }
    }
}
