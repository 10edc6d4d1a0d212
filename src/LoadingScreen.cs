using System;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MonsterWisp

{
    /// <summary>
    /// Transition screen that waits until the earlier screens are gone, then adds the target
    /// screens. On slow loads a thread keeps drawing a "LOADING" animation while the screens are
    /// being added.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        bool loadingIsSlow;
        bool otherScreensAreGone;
        Thread backgroundThread;
        EventWaitHandle backgroundThreadExit;
        TimeSpan loadAnimationTimer;
        GameTime loadStartTime;

       

        private GameScreen[] screensToLoad;
        GraphicsDevice graphicsDevice;

        /// <summary>
        /// The number of screens when LoadingScreen.Load() is called
        /// </summary>
        static int ScreensLoaded;

        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                              GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;
      


            //Only create backgroundthread is it's loading slowly
            if (loadingIsSlow)
            {
                backgroundThread = new Thread(BackgroundWorkerThread);
                backgroundThreadExit = new ManualResetEvent(false);
                graphicsDevice = screenManager.GraphicsDevice;
            }
        }

        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            // Store the current number of screens: we'll wait till they are all gone
            ScreensLoaded = screenManager.GetScreens().Length;

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad);

            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }


        /// <summary>
        /// Update the loading screen to remove the loading softly
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {

                //If loading is slow, start background thread to draw the loading animation
                if (backgroundThread != null)
                {
                    // The thread's clock continues from this game time.
                    loadStartTime = gameTime;
                    backgroundThread.Start();
                }

                // The target screens are added while the background thread, if any, keeps
                // presenting frames.
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    // Null entries in screensToLoad are skipped.
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }

                // If we created a background thread, wait for it to exit.
                if (backgroundThread != null)
                {
                    // The thread must stop before Update returns, so it no longer uses the device
                    // once normal drawing resumes.
                    backgroundThreadExit.Set();
                    backgroundThread.Join();
                }

                // Reset elapsed time so we don't force a slowdown when loaded
                ScreenManager.Game.ResetElapsedTime();
            }
        }


        /// <summary>
        /// Draw the loading animation
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Check whether the previous screens are gone
            if (ScreenState == ScreenState.Active &&
                ScreenManager.GetScreens().Length == ScreensLoaded + 1)
            {
                // Signal that the previous screen have moved on so we can progress.
                otherScreensAreGone = true;
            }

            // Adding a loading animation when it takes a while to load
            if (loadingIsSlow)
            {
                loadAnimationTimer += gameTime.ElapsedGameTime;
                // Adds a dot every half second, 0-9 dots, repeating every 5 seconds. Example: at
                // 3.2 s there are 6 dots.
                int cycle = (int)(loadAnimationTimer.TotalSeconds * 2) % 10;

                string ellipses = "LOADING" + new string('.', cycle);
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;


                //All dots are added to loading message
                spriteBatch.Begin();
                // X uses the width of the word without dots, so the text keeps the same left edge
                // while dots are added.
                ScreenManager.DrawString(spriteBatch, ellipses, new Vector2(viewport.Width - ScreenManager.GetWidth("Loading", 60), viewport.Height) / 2.0f, 60, Color.White);
                spriteBatch.End();
            }
        }

        /// <summary>
        /// Sets up the loading screen thread
        /// </summary>
        void BackgroundWorkerThread()
        {
            long lastTime = Stopwatch.GetTimestamp();

            // Loop until loading has finished.
            while (!backgroundThreadExit.WaitOne(1000 / 30))
            {
                GameTime gameTime = GetGameTime(ref lastTime);

                DrawLoadAnimation(gameTime);
            }
        }


        /// <summary>
        /// Replicates the loading screen loading game style
        /// </summary>
        GameTime GetGameTime(ref long lastTime)
        {
            long currentTime = Stopwatch.GetTimestamp();
            long elapsedCounts = currentTime - lastTime;
            lastTime = currentTime;

            // Converts Stopwatch counts into TimeSpan ticks. Example: 100,000 counts at a
            // frequency of 3,000,000 gives 333,333 ticks, about 33 ms.
            TimeSpan elapsedTime = TimeSpan.FromTicks(
                elapsedCounts * TimeSpan.TicksPerSecond / Stopwatch.Frequency);

            return new GameTime(loadStartTime.TotalGameTime + elapsedTime,
                                elapsedTime);
        }


        /// <summary>
        /// Small loading animation on load screen
        /// </summary>
        void DrawLoadAnimation(GameTime gameTime)
        {
            // Make sure the graphics device hasn't been lost
            if (graphicsDevice == null || graphicsDevice.IsDisposed)
                return;

            // Clear the background and draw the load animation
            try
            {
                graphicsDevice.Clear(Color.Black);
                Draw(gameTime);

                // Present is called here because the game loop is blocked in Update and does not
                // present frames during the load.
                graphicsDevice.Present();
            }
            catch
            {
                // There's nothing we can really do here.
                //Without trapping exception, fails quite often
                graphicsDevice = null;
            }
        }
    }

}
