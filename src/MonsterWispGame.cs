/*
 * Sets a 1280x720 back buffer, adds one ScreenManager as a game component, and pushes the logo
 * with no controlling player so any player's input counts. Each Draw clears to black before the
 * components draw.
 */
using Microsoft.Xna.Framework;

namespace MonsterWisp
{
    /// <summary>
    /// The game: a 1280x720 window with one ScreenManager, starting on the logo.
    /// </summary>
    public class MonsterWispGame : Game
    {
        GraphicsDeviceManager graphics;

        public MonsterWispGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            Content.RootDirectory = "Content";

            ScreenManager screenManager = new ScreenManager(this);
            Components.Add(screenManager);
            screenManager.AddScreen(new LogoScreen(), null);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            base.Draw(gameTime);
        }
    }
}
