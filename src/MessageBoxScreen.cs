using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MonsterWisp
{
    /// <summary>
    /// Popup message box telling the player about trial mode
    /// </summary>
    class MessageBoxScreen : GameScreen
    {
        Texture2D gradientTexture;
        #region Events

        /// <summary>
        /// Event raised when the user hits the A or Enter key.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Accepted;


        /// <summary>
        /// Event raised when the user hits the B, X, or Escape key.
        /// </summary>
        public event EventHandler<PlayerIndexEventArgs> Cancelled;


        #endregion

        #region Initialization


        /// <summary>
        /// Constructor marks the message box as a popup.
        /// </summary>
        public MessageBoxScreen()
        {
            // As a popup, the screens beneath stay drawn and are dimmed in Draw.
            IsPopup = true;


        }
        
        #endregion

       
        #region Handle Input


        /// <summary>
        /// Responds to user input, accepting or cancelling the message box.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            PlayerIndex playerIndex;

            // We pass in our ControllingPlayer, which may either be null (to
            // accept input from any player) or a specific index. If we pass a null
            // controlling player, the InputState helper returns to us which player
            // actually provided the input. We pass that through to our Accepted and
            // Cancelled events, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Exit the message box, then raise the accepted event.
                ExitScreen();

                // Handlers run after ExitScreen has been called on this box.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Exit the message box, then raise the cancelled event.
                ExitScreen();

                if (Cancelled != null)
                    Cancelled(this, new PlayerIndexEventArgs(playerIndex));
            }
        }


        #endregion


        #region LoadContent


        /// <summary>
        /// Pull the default background for MessageBox screen
        /// </summary>
        public override void LoadContent()
        {
            // Loads through the game's shared ContentManager, so the texture is not tied to this
            // screen.
            ContentManager content = ScreenManager.Game.Content;
            gradientTexture = content.Load<Texture2D>("gradient");
        }


        #endregion
        #region Draw


        /// <summary>
        /// Draws the message box.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(2f / 3);

            // Center the message text in the viewport.
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);

            //draw background for text needed
            Vector2 messageBoxSize= new Vector2(ScreenManager.GetWidth("your progress will not be saved.", 20), 96);
            Vector2 backgroundPosition = (viewportSize - messageBoxSize) / 2;

            // Pads the background by 24 on the left and right and 16 on the top and bottom.
            Rectangle background = new Rectangle((int)backgroundPosition.X - 24, (int)backgroundPosition.Y - 16,
                      (int)messageBoxSize.X + 48, (int)messageBoxSize.Y + 32);
            Color color = Color.White;

            spriteBatch.Begin();
            spriteBatch.Draw(gradientTexture, background, color);


            // Four lines 24 apart start 48 above centre (at -48, -24, 0 and +24), filling the
            // 96-high box. Each line is centred by moving left by half its own width.
            Vector2 textPosition = (viewportSize/2)- new Vector2(0,48);
            
            ScreenManager.DrawString(spriteBatch, "In trial mode,",
            textPosition - new Vector2(ScreenManager.GetWidth("In trial mode,", 20) / 2f, 0), 20, color);

            
            textPosition = textPosition + new Vector2(0, 24);
            ScreenManager.DrawString(spriteBatch, "your progress will not be saved.",
            textPosition - new Vector2(ScreenManager.GetWidth("your progress will not be saved.", 20) / 2f, 0), 20, color);

            
            textPosition = textPosition + new Vector2(0, 24);
            ScreenManager.DrawString(spriteBatch, "The full game is available",
            textPosition - new Vector2(ScreenManager.GetWidth("The full game is available", 20) / 2f, 0), 20, color);
            
            
            textPosition = textPosition + new Vector2(0, 24);
            ScreenManager.DrawString(spriteBatch, "in the Marketplace.",
            textPosition - new Vector2(ScreenManager.GetWidth("in the Marketplace.", 20) / 2f, 0), 20, color);

            spriteBatch.End();
        }


        #endregion
    }

}
