/*
 * Main menu with five entries, each wired in the constructor to a handler that opens a screen,
 * starts level loading or exits the game. An animated butterfly flies between landing spots over
 * the background. The landing spots are given in background-image pixels and are rescaled to the
 * viewport in LoadContent. LoadContent also places the butterfly off-screen and picks its first
 * destination. Update sends the player back to the press start screen on sign-out, fades the
 * entries and moves the butterfly. Draw lays the entries out in a column, then draws the
 * background, the butterfly and the entries in one sprite batch.
 */
using System;

using System.IO.IsolatedStorage;


namespace MonsterWisp
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Storage;
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    internal class MainMenuScreen : MenuScreen
    {

        #region Initialization

        /// <summary>
        /// Its isActive field is used here as a count of 200-millisecond ticks left to rest at a
        /// landing spot, where 0 means it is free to pick a new spot.
        /// </summary>
        private CircleObject butterfly;
        /// <summary>
        /// The four frames play in order (blue, wings down, blue, wings up), making a flap cycle
        /// from three images.
        /// </summary>
        private Texture2D[] butterflies;

        /// <summary>
        /// These are in background-texture pixel coordinates; LoadContent rescales them in place to
        /// viewport coordinates.
        /// </summary>
        private Vector2[] positions;
        private Random random;

        /// <summary>
        /// Constructor fills in the menu contents.
        /// </summary>
        public MainMenuScreen()
        {
            MenuEntry playGameMenuEntry = new MenuEntry("Play Game");
            MenuEntry instructionsMenuEntry = new MenuEntry("Instructions");
            MenuEntry optionsMenuEntry = new MenuEntry("Options");
            MenuEntry creditsMenuEntry = new MenuEntry("Credits");
            MenuEntry exitMenuEntry = new MenuEntry("Exit");

            playGameMenuEntry.Selected += PlayGameMenuEntrySelected;
            instructionsMenuEntry.Selected += InstructionsMenuEntrySelected;
            optionsMenuEntry.Selected += OptionsMenuEntrySelected;
            creditsMenuEntry.Selected += CreditsMenuEntrySelected;
            exitMenuEntry.Selected += ExitMenuEntrySelected;

            MenuEntries.Add(playGameMenuEntry);
            MenuEntries.Add(instructionsMenuEntry);
            MenuEntries.Add(optionsMenuEntry);
            MenuEntries.Add(creditsMenuEntry);
            MenuEntries.Add(exitMenuEntry);

            
            butterfly = new CircleObject();
            random = new Random();
            butterflies = new Texture2D[4];

            positions = new Vector2[8];
            positions[0] = new Vector2(862, 593);
            positions[1] = new Vector2(1065, 536);
            positions[2] = new Vector2(1151, 347);
            positions[3] = new Vector2(670, 493);
            positions[4] = new Vector2(456, 485);
            positions[5] = new Vector2(218, 567);
            positions[6] = new Vector2(270, 359);
            positions[7] = new Vector2(177, 179);
        }

        #endregion

        #region FIELDS
        /// <summary>
        /// The texture to use for the MainMenu Screen
        /// </summary>
        Texture2D backgroundTexture;
        ContentManager content;
        float elapsedTime;
        #endregion
        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            if(content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture = content.Load<Texture2D>("Menus/MainMenu");
            butterflies[0] = content.Load<Texture2D>("Butterflies/ButterFlyBlue");
            butterflies[1] = content.Load<Texture2D>("Butterflies/ButterFlyBlueWingsDown");
            butterflies[2] = content.Load<Texture2D>("Butterflies/ButterFlyBlue");
            butterflies[3] = content.Load<Texture2D>("Butterflies/ButterFlyBlueWingsUp");

            //Calculates the position of the butterfly landing spots based off of the image size and size of the viewport
            for (int i = 0; i < 8; i++)
            {
                // A 1920-wide background shown in a 1280-wide viewport turns X 862 into about
                // 574.7.
                positions[i].X = positions[i].X * ((float)ScreenManager.GraphicsDevice.Viewport.Width / backgroundTexture.Width);
                positions[i].Y = positions[i].Y * ((float)ScreenManager.GraphicsDevice.Viewport.Height / backgroundTexture.Height);
            }

            // The butterfly starts 300 pixels past the right edge, so it flies in from off-screen
            // toward its first spot.
            butterfly.Initialize(butterflies, new Vector2(ScreenManager.GraphicsDevice.Viewport.Width + 300, 300), Color.White);
            butterfly.Destination = positions[random.Next(0, 8)];


            base.LoadContent();
        }

        /// <summary>
        /// unload graphics content in the main menu.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        #region Handle Input


        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void PlayGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // In trial mode a message box is shown first. Accepting and cancelling it both lead to
            // the same level-select loading.
            if (Guide.IsTrialMode)
            {
                MessageBoxScreen confirmTrialOver = new MessageBoxScreen();

                confirmTrialOver.Accepted += ConfirmQuitMessageBoxAccepted;
                confirmTrialOver.Cancelled += ConfirmQuitMessageBoxAccepted;

                ScreenManager.AddScreen(confirmTrialOver, ControllingPlayer);
            }
            else
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new LevelSelectScreen());
        }

        /// <summary>
        /// Handles both the Accepted and Cancelled events of the trial message box.
        /// </summary>
        void ConfirmQuitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            LoadingScreen.Load(ScreenManager, true, ControllingPlayer, new LevelSelectScreen());
        }
        
        /// <summary>
        /// Event handler for when the Instructions menu entry is selected.
        /// </summary>
        void InstructionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new InstructionsScreen(), ControllingPlayer); 
        }
        /// <summary>
        /// Event handler for when the Credits menu entry is selected.
        /// </summary>
        void CreditsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new CreditsScreen(), ControllingPlayer);
        }

        void OptionsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.AddScreen(new MusicMenuScreen(), ControllingPlayer);
        }
        /// <summary>
        /// Event handler for when the Exit menu entry is selected; quits the game.
        /// </summary>
        void ExitMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {  
            ScreenManager.Game.Exit();
        }


        /// <summary>
        /// When the user cancels the main menu, return to the press start screen.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Back swaps this menu for the press start screen instead of only removing it, so a
            // player can claim control again.
            ScreenManager.AddScreen(new PressStartScreen(), null);
            ExitScreen();
        }



        #endregion

        #region Update and Draw



        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                 bool coveredByOtherScreen)
        {
            // With no controlling player the sign-in check is skipped.
            if (ControllingPlayer != null)
            {
                // If the controlling profile is no longer signed in, the menu returns to the press
                // start screen.
                if (Gamer.SignedInGamers[(PlayerIndex)ControllingPlayer] == null)
                {
                    ScreenManager.AddScreen(new PressStartScreen(), null);
                    ExitScreen();
                }
            }
            // The font size is set on the first Update; a 720-pixel safe height gives floor(51.4)
            // = 51.
            if (FontSize == 0)
                FontSize = (int)Math.Floor(ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Height / 14f);

            // Whole milliseconds are summed, and the check below fires a tick once the total
            // exceeds 200 milliseconds.
            elapsedTime += (int)gameTime.ElapsedGameTime.TotalMilliseconds;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Update each nested MenuEntry object.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                // Only the selected entry of the active screen fades toward its highlighted state;
                // all others fade back.
                bool isSelected = IsActive && (i == selectedEntry);

                menuEntries[i].Update(this, isSelected, gameTime);
            }

            // Each tick advances the flap frame modulo 4 and counts down the butterfly's rest.
            if (elapsedTime > 200)
            {
                butterfly.Frame++;
                butterfly.Frame %= 4;

                if (butterfly.isActive > 0)
                { 
                    butterfly.isActive--;
                    if (butterfly.isActive == 0)
                    {
                        // After landing, Position equals Destination, so this loop keeps drawing
                        // spots until it picks a different one.
                        while (butterfly.Position == butterfly.Destination)
                            butterfly.Destination = positions[random.Next(0, 8)];
                    }
                }

                elapsedTime = 0;
            }

            // Movement runs on every Update, not only on ticks, so the speed is per frame.
            if (butterfly.Destination != butterfly.Position)
            {
                //moves the butterfly in a straight line with a little jitter
                Vector2 dir = (butterfly.Destination - butterfly.Position);
                // Farther than 5 pixels away, the butterfly steps 3 pixels toward the target. It
                // also gets a jitter of -3 to 2 on each axis, since the upper bound of Random.Next
                // is exclusive.
                if (dir.Length() > 5)
                {
                    dir.Normalize();
                    dir *= 3;
                    dir += new Vector2(random.Next(-3, 3), random.Next(-3, 3));
                    butterfly.Position += dir;
                }
                else
                {
                    // Within 5 pixels it snaps onto the spot, which stops the movement, and then
                    // rests for 20 ticks (just over 4 seconds).
                    butterfly.Position = butterfly.Destination;
                    butterfly.isActive = 20;
                }
                // Atan2(dx, -dy) is 0 when the destination is straight above and grows clockwise,
                // matching SpriteBatch rotation in screen coordinates where Y points down.
                butterfly.Direction = (float)Math.Atan2(butterfly.Destination.X - butterfly.Position.X, -(butterfly.Destination.Y - butterfly.Position.Y));
            }
        }


        public override void Draw(GameTime gameTime)
        {
            //Sets positions of all the menu entries
            Vector2 position = new Vector2(0f, ScreenManager.GraphicsDevice.Viewport.Height/2);

            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                // Each entry is centered on the vertical line at one quarter of the viewport
                // width.
                position.X = (ScreenManager.GraphicsDevice.Viewport.Width / 4) - menuEntry.GetWidth(this, FontSize)/2;
                menuEntry.Position = position;

                position.Y += FontSize * 1.5f;
            }

            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            Rectangle rectangle = new Rectangle(0, 0, viewport.Width, viewport.Height);
            spriteBatch.Begin();

            spriteBatch.Draw(backgroundTexture, rectangle, Color.White);

            // The sprite rotates about texture point (64, 64) at native scale.
            spriteBatch.Draw(butterfly.objectTexture[butterfly.Frame], butterfly.Position, null, butterfly.Color, butterfly.Direction,
                new Vector2(64, 64), 1, SpriteEffects.None, 0);

            // Draw each menu entry in turn.
            for (int i = 0; i < menuEntries.Count; i++)
            {
                MenuEntry menuEntry = menuEntries[i];

                bool isSelected = IsActive && (i == selectedEntry);

                // Entries are drawn after the background and the butterfly, so the text stays on
                // top.
                menuEntry.Draw(this, isSelected, gameTime);
            }

            spriteBatch.End();
        }
        #endregion
    }
}
