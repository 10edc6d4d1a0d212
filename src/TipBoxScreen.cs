using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MonsterWisp
{
    /// <summary>
    /// Shows a tip image centred over the dimmed screens beneath. A new press of A, B, Escape,
    /// Space or Enter closes it.
    /// </summary>
    class TipBoxScreen : GameScreen
    {
        #region Fields

        Texture2D texture;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructor takes tip box texture to be drawn in Draw function 
        /// </summary>
        public TipBoxScreen(Texture2D texture)
        {
            this.texture = texture;
        }


        #endregion


        #region Handle Input


        /// <summary>
        /// Responds to user input, closing the tip box.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            PlayerIndex playerIndex;

            // Accept input from certain keys, but otherwise ignore user input
            if (input.IsNewButtonPress(Buttons.A, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.B, ControllingPlayer, out playerIndex) ||
                input.IsNewKeyPress(Keys.Escape, ControllingPlayer, out playerIndex) ||
                input.IsNewKeyPress(Keys.Space, ControllingPlayer, out playerIndex) ||
                
                input.IsNewKeyPress(Keys.Enter, ControllingPlayer, out playerIndex))

                ExitScreen();
            
        }


        #endregion

        #region Draw

        /// <summary>
        /// Draws the message box
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(2f / 3);
          
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
            spriteBatch.Begin();
            // Top-left is the viewport centre minus half the texture. Example: a 400x300 tip on
            // 1280x720 is drawn at (440, 210).
            spriteBatch.Draw(texture, viewportSize / 2 - new Vector2(texture.Width, texture.Height) / 2, Color.White);

            spriteBatch.End();
            
        }


        #endregion
    }
}
