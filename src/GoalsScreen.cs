/*
 * Shows a level's three goals (minimum wisps, wisps for an extra star and target time) as lines
 * that appear one after another, each shrinking from ten times the font size down to it, over a
 * darkened backdrop. A frame counter in Draw drives the animation. The first confirm press skips
 * straight to the finished layout, and a press after that closes the screen. Each line is drawn
 * with the manager's bitmap-font DrawString and measured with GetWidth at the same size, so it
 * stays centered while it shrinks.
 */
#region Using Statements
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace MonsterWisp
{
    class GoalsScreen : GameScreen
    {
        private int minWisps;
        private int allWisps;
        private int time;
        /// <summary>
        /// Counts Draw calls, not seconds, so the animation speed follows the frame rate; the
        /// second line starts after 100 and the third after 200.
        /// </summary>
        private int timer = 0;
        /// <summary>
        /// Once true, every line is drawn at FontSize, whether it was set by the first press or by
        /// the timer passing 290.
        /// </summary>
        private bool showAll = false;

        public GoalsScreen(int minWisps, int allWisps, int time)
        {
            this.minWisps = minWisps;
            this.allWisps = allWisps;
            this.time = time;
        }
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // Look up inputs for the active player profile.
            PlayerIndex playerIndex;

            // Any of these new presses from the controlling player advances the screen: the first
            // press only sets showAll, and only a press while all lines are shown exits; the out
            // value is required by the calls but not read.
            if (input.IsNewButtonPress(Buttons.Start, ControllingPlayer, out playerIndex) ||
                input.IsNewButtonPress(Buttons.Back, ControllingPlayer, out playerIndex) ||
                input.IsNewKeyPress(Keys.Escape, ControllingPlayer, out playerIndex) ||
                input.IsNewKeyPress(Keys.Space, ControllingPlayer, out playerIndex) ||
                input.IsNewKeyPress(Keys.Enter, ControllingPlayer, out playerIndex))
                if (showAll)
                    ExitScreen();
                else showAll = !showAll;
        }

        public override void Draw(GameTime gameTime)
        {
            // The counter advances once per drawn frame. At 291 the third line has finished
            // shrinking (200 + 90 = 290), so showAll is forced and later frames stop animating.
            ++timer;
            if (timer > 290) showAll = true;

            // Called before spriteBatch.Begin because it runs its own Begin and End on the same
            // batch.
            ScreenManager.FadeBackBufferToBlack(2f / 3);

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            spriteBatch.Begin();

            // MathHelper.Min is given a float, so the divide by 10 is not integer division. Timer 0
            // gives 10 × FontSize, timer 45 gives 5.5 × FontSize, and timer 90 onward gives
            // FontSize.
            int currSize = (int)(FontSize * (10 - MathHelper.Min(90f, timer) / 10));
            // Overrides the shrink once all lines are shown; for example, after a skip at timer 10
            // the first line jumps from 9 × FontSize to FontSize.
            if (showAll) currSize = FontSize;

            // Centers by subtracting the measured width from the viewport width and halving: with
            // width 1280 and text 400 wide, the line starts at 440. The lines sit 100 pixels apart
            // around the vertical middle.
            ScreenManager.DrawString(spriteBatch, "Minimum Wisps to Rescue: " + minWisps.ToString(), new Vector2((viewport.Width - ScreenManager.GetWidth("Minimum Wisps to Rescue: " + minWisps.ToString(), currSize)) / 2, viewport.Height / 2 - 100), currSize, Color.White);

            // Same shrink as the first line but offset by 100 frames, so at timer 145 it is 5.5 ×
            // FontSize; the same size goes to GetWidth, so the centering follows the shrinking
            // text.
            if (showAll) ScreenManager.DrawString(spriteBatch, "Wisps for Extra Star: " + allWisps.ToString(), new Vector2((viewport.Width - ScreenManager.GetWidth("Wisps for Extra Star: " + allWisps.ToString(), FontSize)) / 2, viewport.Height / 2), FontSize, Color.White);
            else if (timer > 100) ScreenManager.DrawString(spriteBatch, "Wisps for Extra Star: " + allWisps.ToString(), new Vector2((viewport.Width - ScreenManager.GetWidth("Wisps for Extra Star: " + allWisps.ToString(), FontSize * (10 - MathHelper.Min(90f, timer - 100) / 10))) / 2, viewport.Height / 2), FontSize * (10 - MathHelper.Min(90f, timer - 100) / 10), Color.White);

            // Third line, same pattern offset by 200 frames, reaching FontSize at timer 290.
            if (showAll) ScreenManager.DrawString(spriteBatch, "Target Time: " + time.ToString() + " seconds", new Vector2((viewport.Width - ScreenManager.GetWidth("Target Time: " + time.ToString() + " seconds", FontSize)) / 2, viewport.Height / 2 + 100), FontSize, Color.White);
            else if (timer > 200) ScreenManager.DrawString(spriteBatch, "Target Time: " + time.ToString() + " seconds", new Vector2((viewport.Width - ScreenManager.GetWidth("Target Time: " + time.ToString() + " seconds", FontSize * (10 - MathHelper.Min(90f, timer - 200) / 10))) / 2, viewport.Height / 2 + 100), FontSize * (10 - MathHelper.Min(90f, timer - 200) / 10), Color.White);

            spriteBatch.End();
        }
    }
}
