#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;
using System.Xml.Serialization;
using EasyStorage;
#endregion

namespace MonsterWisp
{
    class ScoreScreen : MenuScreen
    {
        #region Fields
        int level;
        TimeSpan time;
        int wispsRescued;
        int score = 0;
        int stars = 0;
        ContentManager content;
        Texture2D star;
        int counter = 0;
        int timeLimit;
        int minWisps;
        int allWisps;
        string message;
        int timeMinWisps;
        bool isTrial;
        SoundEffect soundChange;

        bool ScoresSaved = false;

        #endregion

        #region Initialization

        /// <summary>
        /// Not many changes from the Pause Menu, but note that Play, Restart and
        /// Exit Entries have been added
        /// </summary>
        /// <param name="level"></param>
        /// <param name="time"></param>
        /// <param name="wispsRescued"></param>
        /// <param name="timeLimit"></param>
        /// <param name="minWisps"></param>
        /// <param name="allWisps"></param>
        /// <param name="message"></param>
        /// <param name="timeMinWisps"></param>
        public ScoreScreen(int level, TimeSpan time, int wispsRescued, int timeLimit, int minWisps, int allWisps, string message, int timeMinWisps)
            : base()
        {
            MenuEntry playEntry = new MenuEntry("Play Next Level");
            MenuEntry restartEntry = new MenuEntry("Replay Current Level");
            MenuEntry exitGameEntry = new MenuEntry("Quit to Main Menu");

            playEntry.Selected += NewLevelEntrySelected;
            restartEntry.Selected += RestartLevelEntrySelected;
            exitGameEntry.Selected += QuitGameMenuEntrySelected;

            MenuEntries.Add(playEntry);
            MenuEntries.Add(restartEntry);
            MenuEntries.Add(exitGameEntry);
            this.level = level;
            this.time = time;
            this.wispsRescued = wispsRescued;
            this.timeLimit = timeLimit;
            this.minWisps = minWisps;
            this.allWisps = allWisps;
            this.message = message;
            this.timeMinWisps = timeMinWisps;
            isTrial = Guide.IsTrialMode;
            // Score is 100 per wisp rescued minus 5 per whole second taken, so 12 wisps in 70
            // seconds gives 1200 - 350 = 850. It can go negative on a slow run.
            score = (wispsRescued * 100) - ((int)time.TotalSeconds*5);
        }

        /// <summary>
        /// As with the Game Over screen, we'll use the Pause menu fonts as it's
        /// got all the one we want and load the image that's specific to this screen.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            star = content.Load<Texture2D>("Menus/Star");
            soundChange = content.Load<SoundEffect>("Sounds/Options");

            // A zero timeMinWisps skips star rating and high score recording entirely, leaving
            // stars at 0 and the first menu entry greyed out.
            if (timeMinWisps != 0)
            {
                if (wispsRescued >= minWisps)
                {                    
                    stars = 1;
                    if (timeMinWisps <= timeLimit)
                        stars = 2;
                }
                // Rescuing every wisp overrides the minimum-wisp result, so the time check here
                // uses the actual run time rather than timeMinWisps.
                if (wispsRescued >= allWisps)
                {
                    stars = 2;
                    if (time.TotalSeconds <= timeLimit)
                        stars = 3;
                }
                // Stars only ever rise. Level is 1-based, so level must be at least 1 and within
                // the stored arrays.
                if (ScreenManager.highScores.stars[level - 1] < stars)
                    ScreenManager.highScores.stars[level - 1] = stars;
                // A stored zero counts as no score yet, so the first starred run is recorded even
                // when its score is negative. A run with no stars never records a score.
                if ((score > ScreenManager.highScores.highScores[level - 1]|| ScreenManager.highScores.highScores[level-1]==0)&&stars>0)
                    ScreenManager.highScores.highScores[level - 1] = score;
                // Level 25 is treated as the last level: it greys out Play Next Level below and
                // gets the win message when any star is earned.
                if (level == 25)
                {
                    if (stars>0)
                        //Yay! You win, man!
                        message = "Congratulations! You WIN!";
                }
            }

            base.LoadContent();
        }

        /// <summary>
        /// Unload the star and the menu sound.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }
        #endregion

        #region Handle Input

        /// <summary>
        /// Update for thebackground, then check input. Three options here; Play (next level),
        /// Restart (this level) and Exit (Main Menu)
        /// </summary>
        /// <param name="input"></param>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            //if you don't do this, it takes the accelerometer inputs left over from
            //the previous screen and so lets you keep playing.
            if (counter > 20)
            {
                if (input.IsMenuUp(ControllingPlayer))
                {
                    selectedEntry--;
                    if (selectedEntry < 0)
                        selectedEntry = menuEntries.Count - 1;

                    // The pitch falls by 0.2 per entry down the list, from 0.5 at the top to 0.1
                    // at the third entry, so each position sounds different.
                    soundChange.Play(MediaPlayer.Volume, .5f - (.2f * selectedEntry), 0);
                }

                if (input.IsMenuDown(ControllingPlayer))
                {
                    selectedEntry++;
                    if (selectedEntry >= menuEntries.Count)
                        selectedEntry = 0;
                    soundChange.Play(MediaPlayer.Volume, .5f - (.2f * selectedEntry), 0);
                }
                //for some reason, if all Stars aren't earned, the cursor
                //gets stuck in an infinite scroll and crashes. This solves that,
                //and comes before Select so the greyed entry is never chosen.
                if (selectedEntry == 0 && (stars < 1 || level == 25))
                    selectedEntry = 1;
                PlayerIndex playerIndex;
                if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
                {
                    if (menuEntries.Count > 0)
                        OnSelectEntry(selectedEntry, playerIndex);
                }
                if (input.IsMenuCancel(this.ControllingPlayer, out playerIndex))
                {
                    QuitGameMenuEntrySelected(this, null);
                }
            }            
        }

        /// <summary>
        /// Event handler for when the Quit Game menu entry is selected.
        /// </summary>
        void QuitGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Discard all the background stuff
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            // Go back to the background and the Main Menu, don't load over it...
            LoadingScreen.Load(ScreenManager, false, ControllingPlayer,
                               new MainMenuScreen());

        }

        /// <summary>
        /// Event Handler for when Play Next Level is chosen. Like Quit Game, but load
        /// next level
        /// </summary>
        void NewLevelEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Exit the old screens
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            //Go to the next level
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new GameplayScreen(++level));
        }

        /// <summary>
        /// Event Handler for when Restart is chosen. Like the Play, but go to current level
        /// </summary>
        void RestartLevelEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Exit the old screens
            foreach (GameScreen screen in ScreenManager.GetScreens())
                screen.ExitScreen();

            //Replay the current level
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new GameplayScreen(level));
        }
        #endregion

        #region Update
           
        /// <summary>
        /// Does what it says on the tin...
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="otherScreenHasFocus"></param>
        /// <param name="coveredByOtherScreen"></param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // counter drives the input delay in HandleInput, which ignores input for the first 21
            // updates.
            counter++;
            // The font is sized once, to a thirtieth of the title safe width, for example 1152 /
            // 30 = 38.
            if (FontSize == 0)
                FontSize = (int)Math.Floor(ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Width / 30f);
            
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            //If player has signed out, go to Press Start
            if (ControllingPlayer != null && SignedInGamer.SignedInGamers[(PlayerIndex)ControllingPlayer] == null)
            {
                ScreenManager.AddScreen(new PressStartScreen(), null);
                ExitScreen();
            }


            // The save runs once, then again if the game is bought while this screen is open.
            // SaveHighScores skips writing in trial mode, so the unlock is the point where scores
            // reach storage.
            if (!ScoresSaved || (isTrial && !Guide.IsTrialMode))
            {
                SaveHighScores();
                ScoresSaved = true;
                // isTrial is cleared only once the purchase is seen, so the re-save happens a
                // single time.
                if (!Guide.IsTrialMode)
                    isTrial = false;
            }

            // Update the position of the entries
            Vector2 position = new Vector2(0, ScreenManager.GraphicsDevice.Viewport.Height / 3* 2);           

            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Only the active screen shows a selected entry.
                bool isSelected = IsActive && (i == selectedEntry);                

                menuEntries[i].Update(this, isSelected, gameTime);

                MenuEntry entry = menuEntries[i];

                // Each entry is centred on its own width and placed 1.5 font heights below the one
                // before, starting two thirds of the way down the viewport.
                position.X = ScreenManager.GraphicsDevice.Viewport.Width / 2 - entry.GetWidth(this,FontSize) / 2;
                    entry.Position = position;

                position.Y += FontSize * 1.5f;
            }
               
        }
        #endregion

        #region Draw

        /// <summary>
        /// The Score Screen is a much modified version of the Pause Menu
        /// Set up Font position, color and scale, then have Menu Base draw the entries
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {             
            // Darken down any other screens that were drawn beneath the popup.
            ScreenManager.FadeBackBufferToBlack(0.8f);

            //all important: need the spritebatch to draw!
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            
            spriteBatch.Begin();

            // The lines above the stars are stacked upward from the viewport centre. Each x value
            // is half the spare width, which centres the text.
            ScreenManager.DrawString(spriteBatch, message, new Vector2((viewport.Width - ScreenManager.GetWidth(message, 1.5f * FontSize)) / 2, viewport.Height / 2 - (FontSize * 3.5f + 120 + 50)), 1.5f*FontSize, Color.White);
            ScreenManager.DrawString(spriteBatch, "Wisps Rescued: " + wispsRescued.ToString() + " out of " + minWisps.ToString() , new Vector2((viewport.Width - ScreenManager.GetWidth("Wisps Rescued: " + wispsRescued.ToString() + " out of " + minWisps.ToString(), FontSize)) / 2, viewport.Height / 2 -(50+ 60+2*FontSize)), FontSize, Color.White);
            ScreenManager.DrawString(spriteBatch, "Time: " + ((int)time.TotalSeconds).ToString() + " seconds. Target: " + timeLimit.ToString(), new Vector2((viewport.Width - ScreenManager.GetWidth("Time: " + ((int)time.TotalSeconds).ToString() + " seconds. Target: " + timeLimit.ToString(), FontSize)) / 2, viewport.Height / 2 - (50 + 30 + FontSize)), FontSize, Color.White);                        
            ScreenManager.DrawString(spriteBatch, "Score for Level " +level.ToString() + " : " +score.ToString(),new Vector2((viewport.Width -ScreenManager.GetWidth("Score for Level " +level.ToString() + " : " + score.ToString(), FontSize*1.25f))/2,  viewport.Height / 2 - 50), FontSize * 1.25f, Color.White);            

            Color starColor = Color.White;
            if (stars >= 1)
                starColor = Color.Gold;

            // The three stars sit 60 pixels apart at quarter scale, drawn around their centres.
            // Each one turns gold once its threshold is reached.
            spriteBatch.Draw(star, new Vector2(viewport.Width / 2 - 60, viewport.Height/2 +50), null, starColor, 0,
                new Vector2(star.Width / 2,star.Height/2), .25f, SpriteEffects.None, 1);

            starColor = Color.White;
            if (stars >= 2)
                starColor = Color.Gold;
            spriteBatch.Draw(star, new Vector2(viewport.Width / 2, viewport.Height / 2 + 50), null, starColor, 0,
                new Vector2(star.Width / 2, star.Height / 2), .25f, SpriteEffects.None, 1);

            starColor = Color.White;
            if (stars == 3)
                starColor = Color.Gold;
            spriteBatch.Draw(star, new Vector2(viewport.Width / 2 +60, viewport.Height / 2 + 50), null, starColor, 0,
                new Vector2(star.Width / 2, star.Height / 2), .25f, SpriteEffects.None, 1);            

            //Read our menu list and draw it boys!

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];
                bool isSelected = IsActive && (i == selectedEntry);
                //special case for that one menu pick that's greyed out
                if (i == 0 && (stars < 1 || level == 25))
                    ScreenManager.DrawString(spriteBatch, menuEntry.Text, menuEntry.Position, FontSize, Color.Gray);
                    
                //draw the normal one
                else menuEntry.Draw(this, isSelected, gameTime);
            }
            spriteBatch.End();
        }
        #endregion

        public void SaveHighScores()
        {
            // ControllingPlayer is cast directly, so it must be set. Nothing is written while
            // signed out or in trial mode.
            if (SignedInGamer.SignedInGamers[(PlayerIndex)ControllingPlayer] == null || Guide.IsTrialMode) 
                return; //don't have permission or save space

            // If the device is not ready, the save is skipped without retrying, and ScoresSaved is
            // still set by Update.
            if (Global.SaveDevice.IsReady)
            {
                XmlSerializer serializer = new XmlSerializer(typeof(HighScores));
                FileAction writeData = delegate(Stream stream)
                {
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        serializer.Serialize(stream, ScreenManager.highScores);
                    }
                };

                // The write is asynchronous, so Update returns before the data reaches storage.
                Global.SaveDevice.SaveAsync(Global.containerName, Global.fileName_game, writeData);
            }
        }
    }
}
