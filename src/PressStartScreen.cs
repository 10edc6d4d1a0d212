#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using System.Xml.Serialization;
using EasyStorage;
#endregion

namespace MonsterWisp
{
    /// <summary>
    /// This implements Press Start to Play screen, mostly taken from XSPort1 sample
    /// </summary>
    class PressStartScreen : MenuScreen
    {
        //background of the main menu
        Texture2D backgroundTexture;
        Texture2D AButton;        

        //for the loadcontent/unloadcontent
        ContentManager content;

        /// <summary>
        /// Set once A has been pressed. From then on Update checks for sign-in whenever the Guide
        /// is closed.
        /// </summary>
        bool Continue;  //player hasn't pressed A, you can go on there.
        /// <summary>
        /// Set after the save device is created, so SignedInNowGo runs only once per screen.
        /// </summary>
        bool DeviceSet; //player is no longer threatening to press A, every thing's chill.

        PlayerIndex playerIndex;
        
        /// <summary>
        /// This screen's different from the rest, but doesn't do much more than
        /// check guide type things. It uses the Menu Screen class, but not the
        /// menu. It's button A here, and Menu Screen's A fills for that just fine.
        /// </summary>
        public PressStartScreen()
            : base()
        {                        
            // The gap in the text leaves room for the A button icon that Draw places over it.
            MenuEntry beginEntry = new MenuEntry("Press   to start");            
            beginEntry.Selected += StartMenuEntrySelected;

            MenuEntries.Add(beginEntry);

            Continue = false;
            DeviceSet = false;
        }

        /// <summary>
        /// Event handler for when the Play Game menu entry is selected.
        /// </summary>
        void StartMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The player index comes from the pad that pressed select, not from ControllingPlayer,
            // which is null for this screen.
            PromptMe(e.PlayerIndex);
        }
        /// <summary>
        /// Simple Load/Unload Conent that gets the font and background texture
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            backgroundTexture = content.Load<Texture2D>("Menus/MainMenu");
            AButton = content.Load<Texture2D>("ButtonA64");
            
            base.LoadContent();

            //since we're not using the Menu base class, set the size of the font here.
            if (FontSize == 0)
                FontSize = (int)Math.Floor(ScreenManager.GraphicsDevice.Viewport.TitleSafeArea.Height / 14f);
            UpdateMenuEntryLocations();

        }

        public override void UnloadContent()
        {
            content.Unload();
        }
        /// <summary>
        /// When the player presses A, this is exectuted. 
        /// Save storage used to be on Start Screen... now it's on main menu

        /// </summary>
        private void PromptMe(PlayerIndex playerIndex)
        {
            // A leftover save device means a previous session exists. Its loaded scores are zeroed
            // and its component is removed so the next player starts clean.
            if (ScreenManager.saveDevice!= null)
            {                
                //clear the hard drive of scores loaded (eg region change)
                for (int i = 0; i < ScreenManager.highScores.Count; i++)
                {
                    ScreenManager.highScores.highScores[i] = 0;
                    ScreenManager.highScores.stars[i] = 0;
                }
                Global.SaveDevice = null;
                ScreenManager.Game.Components.Remove(ScreenManager.saveDevice);
                ScreenManager.saveDevice = null;
            }

            Continue = true;
            this.playerIndex = playerIndex;

            //if no profile, prompt to change profile or select new
            if (SignedInGamer.SignedInGamers[playerIndex] == null)
            {
                // The Guide cannot open while it is already showing. Update waits until it closes
                // before checking the result.
                if (!Guide.IsVisible)
                    Guide.ShowSignIn(1, false);
            }
        }

        /// <summary>
        /// As long as the player has pressed A and we're not showing the guide, check if A's pressed
        /// again. Keep checking until A's pressed. This is no longer true.
        /// THe Guide will find the first signed in player. So turn control off. basically, when A is pressed,
        /// it brings up selection screen for ANYBODY (not whoever controlled joystick for Press A)... the
        /// ControllingPlayer is the one that used the guide, though.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Input is frozen while the Guide is open so presses meant for it do not reach the
            // menu.
            if (!Guide.IsVisible)
                base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // This enforces actual SignIn, even if a profile exists.
            if (Continue && !Guide.IsVisible)
            {
                // If the Guide closed with no one signed in, the screen replaces itself with a new
                // copy, which resets Continue.
                if (SignedInGamer.SignedInGamers[playerIndex] == null)
                {
                    ScreenManager.AddScreen(new PressStartScreen(), null);
                    ExitScreen();
                }
                else
                {
                    if (!DeviceSet)
                        SignedInNowGo();                
                }
            }
        }

        private void SignedInNowGo()
        {
            //Want a save device? Go get one!
            PlayerSaveDevice saveDevice = new PlayerSaveDevice(playerIndex);
                // The device has to be a game component so it receives updates and can raise its
                // events.
                ScreenManager.Game.Components.Add(saveDevice);
                ScreenManager.saveDevice = saveDevice;

                // A player can opt not to use a save device. Fine. Go to Main Menu.
                saveDevice.DeviceSelectorCanceled += (s, e) =>
                    e.Response = SaveDeviceEventResponse.Force;

                // An error could occur. Don't fret. Just recover and remove that device.
                saveDevice.DeviceDisconnected += (s, e) =>
                    e.Response = SaveDeviceEventResponse.Force;

                // Prompt for a device on PC, skip otherwise.
                saveDevice.PromptForDevice();

                // Once a device is chosen, keep it and go to the Main Menu.
                saveDevice.DeviceSelected += (s, e) =>
                {
                    // Global.SaveDevice is what ScoreScreen saves through, and it is set only once
                    // a device is chosen.
                    Global.SaveDevice = (SaveDevice)s;
                    
                    // The main menu is bound to the player who signed in, which keeps the sign-out
                    // check in later screens tied to that pad.
                    ScreenManager.AddScreen(new MainMenuScreen(), playerIndex);
                    ScreenManager.RemoveScreen(this);                    
                };
                // Set straight after the prompt, not on selection, so waiting on the selector does
                // not create a second device.
                DeviceSet = true;
        }
        /// <summary>
        /// Update locations of menu entries, for those games that have variable sized screens
        /// </summary>
        public override void UpdateMenuEntryLocations()
        //Code that sets the screen locations for those games that have a variable sized screen.
        {
            // Update the position of the entries
            Vector2 position = new Vector2(0, ScreenManager.GraphicsDevice.Viewport.Height / 2f);



            MenuEntry pressStartEntry = menuEntries[0];

            position.X = (ScreenManager.GraphicsDevice.Viewport.Width - pressStartEntry.GetWidth(this, FontSize)) / 2f;
            pressStartEntry.Position = position;            
        }

        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // Go back to the start... no need, it's already here.
            ScreenManager.AddScreen(new PressStartScreen(), null);
            ExitScreen();
        }
        /// <summary>
        /// Just draw the background, then the pressstart and the A button
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            //all important: need the spritebatch to draw!
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);
            // The A icon is one font height plus 10 pixels square and sits left of centre, over
            // the gap in the entry text.
            Rectangle btnA = new Rectangle(ScreenManager.GraphicsDevice.Viewport.Width / 2 - FontSize - 35, ScreenManager.GraphicsDevice.Viewport.Height / 2-10, FontSize+10, FontSize+10);                        

            spriteBatch.Begin();
            //draw the background
            spriteBatch.Draw(backgroundTexture, fullscreen, Color.White);            

            // Draw the menu entry - doesn't depend on size of screen so only do it once
            menuEntries[0].Draw(this, true, gameTime);
            spriteBatch.Draw(AButton, btnA, Color.White);

            spriteBatch.End();
        }
    }
}
