using System;
using System.Linq;

namespace MonsterWisp
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Helper class represents a single entry in a MenuScreen. By default this
    /// just draws the entry text string, but it can be customized to display menu
    /// entries in different ways. This also provides an event that will be raised
    /// when the menu entry is selected.
    /// </summary>
    class MenuEntry
    {
        #region Properties


        /// <summary>
        /// Gets or sets the text of this menu entry.
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Gets or sets the position at which to draw this menu entry.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }


        #endregion

        #region Events


        /// <summary>
        /// Event raised when the menu entry is selected.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Selected;
        

        /// <summary>
        /// Method for raising the Selected event.
        /// </summary>
        protected internal virtual void OnSelectEntry(PlayerIndex playerIndex)
        {
            // Selected is raised only when a handler is attached, and it passes along the player
            // who made the choice.
            if (Selected != null)
                Selected(this, new PlayerIndexEventArgs(playerIndex));
        }


        #endregion

        #region Initialization

        string text;
        float selectionFade;
        Vector2 position;
        /// <summary>
        /// Constructs a new menu entry with the specified text.
        /// </summary>
        public MenuEntry(string text)
        {
            this.text = text;
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Updates the selection fade of the menu entry.
        /// </summary>
        /// <param name="screen">The screen</param>
        /// <param name="isSelected">Whether or not this entry is selected</param>
        /// <param name="gameTime">The game time from the menu screen</param>
        public virtual void Update(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // The fade moves 4 units per second, so a full 0 to 1 fade takes 0.25 s; at 60 updates
            // per second each step is about 0.067.
            const float fadeSpeed = 4;

            // Each entry is fading towards or away from the selected state.
            float fadeValue = (float)gameTime.ElapsedGameTime.TotalSeconds * fadeSpeed;

            // selectionFade is always clamped to the range 0 to 1.
            if (isSelected)
                selectionFade = Math.Min(selectionFade + fadeValue, 1);
            else
                selectionFade = Math.Max(selectionFade - fadeValue, 0);
        }

        /// <summary>
        /// Called through the menuscreen class, draws the menu strings.
        /// </summary>
        /// <param name="screen">The screen</param>
        /// <param name="isSelected">Whether or not this entry is selected</param>
        /// <param name="gameTime">The game time from the menu screen</param>
        public virtual void Draw(MenuScreen screen, bool isSelected, GameTime gameTime)
        {
            // Tint the text yellow if this is the selected entry.
            Color color = isSelected ? Color.Yellow : Color.White;

            ScreenManager screenManager = screen.ScreenManager;
            SpriteBatch spriteBatch = screenManager.SpriteBatch;
            screenManager.DrawString(spriteBatch, text, position, screen.FontSize, color);
            
        }

        /// <summary>
        /// Width in pixels of the text at the given size, used by screens to centre the entry.
        /// </summary>
        public virtual int GetWidth(MenuScreen screen, int size)
        {
            return screen.ScreenManager.GetWidth(text, size);
        }

        #endregion
    }
}
