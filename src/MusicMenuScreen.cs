/*
 * Builds a four-row options menu for music track, music volume and sound effects, and turns left
 * and right input on each row into changes to the ScreenManager settings and the MediaPlayer.
 * LoadContent fills the rows in a fixed order, and HandleInput, playSongEntrySelected and
 * effectsEntrySelected all address rows by those indices. The song and effects rows are swapped
 * for different prebuilt entries, while the volume row has its text rewritten.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MonsterWisp
{
    class MusicMenuScreen : MenuScreen
    {
        /// <summary>
        /// One prebuilt entry per value of ScreenManager.Song, indexed by that value: 0 to 3 are
        /// fixed tracks, 4 picks one of them at random and 5 plays nothing.
        /// </summary>
        private MenuEntry[] Songs;
        private MenuEntry effectsOnEntry;
        private MenuEntry effectsOffEntry;
        private MenuEntry backMenuEntry;
        private MenuEntry volumeEntry;

        /// <summary>
        /// Count consecutive updates that Right (rightHeldCount) or Left (leftHeldCount) is held on
        /// the volume row. They drive the auto-repeat below and reset to 0 as soon as the key is
        /// released or another row is selected.
        /// </summary>
        int rightHeldCount = 0;
        int leftHeldCount = 0;

        System.Random random;

        private SoundEffect soundChange;
        private ContentManager content;

        public MusicMenuScreen() : base()
        {
            backMenuEntry = new MenuEntry("Back");
            Songs = new MenuEntry[6];
            Songs[0] = new MenuEntry("<- Song 1 ->");
            Songs[1] = new MenuEntry("<- Song 2 ->");
            Songs[2] = new MenuEntry("<- Song 3 ->");
            Songs[3] = new MenuEntry("<- Song 4 ->");
            Songs[4] = new MenuEntry("<- Random Song ->");
            Songs[5] = new MenuEntry("<- No Music ->");
            effectsOnEntry = new MenuEntry("Sound FX ON ->");
            effectsOffEntry = new MenuEntry("<- Sound FX OFF");
            volumeEntry = new MenuEntry("- Volume +");

            // Choosing Back cancels the screen; choosing any other row only moves the highlight
            // down one row, since those rows change their value with left and right instead.
            backMenuEntry.Selected += OnCancel;
            foreach (MenuEntry songSelect in Songs)
                songSelect.Selected += AdvanceSelection;
            effectsOnEntry.Selected += AdvanceSelection;
            effectsOffEntry.Selected += AdvanceSelection;
            volumeEntry.Selected += AdvanceSelection;
            // Create our member Random generator.
            random = new System.Random();
        }

        public override void LoadContent()
        {
            if(content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            soundChange = content.Load<SoundEffect>("Sounds/Options");

            // Row order matters: index 0 is the song, 1 the volume, 2 the effects and 3 back, and
            // the input code reads rows by these numbers. ScreenManager.Song must already be 0 to
            // 5 here.
            MenuEntries.Add(Songs[ScreenManager.Song]);
            MenuEntries.Add(volumeEntry);
            if (ScreenManager.Effects)
                MenuEntries.Add(effectsOnEntry);
            else
                MenuEntries.Add(effectsOffEntry);
            MenuEntries.Add(backMenuEntry);
        }

        /// <summary>
        /// unload the sound content of the options menu.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        /// <summary>
        /// Responds to user input, changing the selected entry and accepting
        /// or cancelling the menu.
        /// </summary>
        public override void HandleInput(InputState input, GameTime gameTime)
        {
            // Default used by the left and right handlers, which do not ask which player pressed;
            // the select and cancel checks below overwrite it.
            PlayerIndex playerIndex = PlayerIndex.One; 

            // Move to the previous menu entry?
            if (input.IsMenuUp(ControllingPlayer))
            {
                selectedEntry--;

                if (selectedEntry < 0)
                    selectedEntry = menuEntries.Count - 1;

                // Pitch drops 0.2 per row: row 0 plays at 0.5, row 3 at -0.1.
                soundChange.Play(MediaPlayer.Volume, 0.5f - 0.2f * selectedEntry, 0.0f);
            }

            // Move to the next menu entry?
            if (input.IsMenuDown(ControllingPlayer))
            {
                selectedEntry++;

                if (selectedEntry >= menuEntries.Count)
                    selectedEntry = 0;

                soundChange.Play(MediaPlayer.Volume, 0.5f - 0.2f * selectedEntry, 0.0f);
            }

            //levels up in menu music selections
            if (input.IsLevelUp(ControllingPlayer) && !input.IsMenuDown(ControllingPlayer) && !input.IsMenuUp(ControllingPlayer) && !input.IsButtonHeldDown(Buttons.LeftThumbstickUp, ControllingPlayer) && !input.IsButtonHeldDown(Buttons.LeftThumbstickDown, ControllingPlayer))
            {

                // Reached only when up and down are not pressed in the same update, so a diagonal
                // stick does not move the highlight and change a value at once.
                if (selectedEntry == 0)
                    playSongEntrySelected(this, new PlayerIndexEventArgs(playerIndex));
                if (selectedEntry == 1)
                {
                    // Volume moves in 0.05 steps, clamped to 0 to 1, and the row label shows it as
                    // a rounded percentage, so 0.5 reads "- 50 +".
                    MediaPlayer.Volume += 0.05f;
                    if (MediaPlayer.Volume > 1.0f)
                        MediaPlayer.Volume = 1.0f;
                    MenuEntries[1].Text="- "+ Math.Round(100 * MediaPlayer.Volume)+" +";
                }
                if (selectedEntry == 2)
                    effectsEntrySelected(this, new PlayerIndexEventArgs(playerIndex));
            }
            //levels down in menu music selections
            if (input.IsLevelDown(ControllingPlayer) && !input.IsMenuDown(ControllingPlayer) && !input.IsMenuUp(ControllingPlayer) && !input.IsButtonHeldDown(Buttons.LeftThumbstickUp, ControllingPlayer) && !input.IsButtonHeldDown(Buttons.LeftThumbstickDown, ControllingPlayer))
            {
                if (selectedEntry == 0)
                {
                    // Steps back by one: subtract two here and let playSongEntrySelected add one.
                    // From 0 this gives -2, which becomes 4 after adding 6 and then 5, the
                    // no-music entry.
                    ScreenManager.Song -= 2;
                    playSongEntrySelected(this, new PlayerIndexEventArgs(playerIndex));
                }
                if (selectedEntry == 1)
                {
                    MediaPlayer.Volume -= 0.05f;
                    if (MediaPlayer.Volume<0.0f)
                        MediaPlayer.Volume = 0.0f;
                    MenuEntries[1].Text = "- " + Math.Round(100 * MediaPlayer.Volume) + " +";
                }
                if(selectedEntry==2)
                   effectsEntrySelected(this, new PlayerIndexEventArgs(playerIndex));
                    
            }

            // Held counts read any player (null), not ControllingPlayer, and only grow while the
            // volume row is selected.
            if ((input.IsButtonHeldDown(Buttons.LeftThumbstickRight, null) || input.IsButtonHeldDown(Buttons.DPadRight, null) || input.IsKeyHeldDown(Keys.Right, null)) && selectedEntry == 1)
                rightHeldCount += 1;
            else rightHeldCount = 0;
            //level up in volume
            if (rightHeldCount > 30 && rightHeldCount%5==0)
                
            {
                // Auto-repeat starts after more than 30 consecutive held updates and then fires on
                // every fifth, so the first extra step lands on the 35th update and the next on
                // the 40th.
                MediaPlayer.Volume += 0.05f;
                if (MediaPlayer.Volume > 1.0f)
                    MediaPlayer.Volume = 1.0f;
                MenuEntries[1].Text = "- " + Math.Round(100 * MediaPlayer.Volume) + " +";
            }
                
                

            if ((input.IsButtonHeldDown(Buttons.LeftThumbstickLeft, null) || input.IsButtonHeldDown(Buttons.DPadLeft, null) || input.IsKeyHeldDown(Keys.Left, null)) && selectedEntry == 1)
                leftHeldCount += 1;
            else leftHeldCount = 0;
            //level down in volume
            if ( leftHeldCount > 30 && leftHeldCount%5==0)
            {
                MediaPlayer.Volume -= 0.05f;
                if (MediaPlayer.Volume < 0.0f)
                    MediaPlayer.Volume = 0.0f;
                MenuEntries[1].Text = "- " + Math.Round(100*MediaPlayer.Volume) + " +";
            }
            

            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
            if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                OnSelectEntry(selectedEntry, playerIndex);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// Advances ScreenManager.Song by one, wrapping 5 back to 0, swaps the song row for the
        /// matching prebuilt entry and restarts playback. A negative value is brought back into
        /// range by adding 6.
        /// </summary>
        private void playSongEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            if (ScreenManager.Song < 0) ScreenManager.Song += 6; //4=Random Song - picks one of 0-3, 5=No music
            // One step forward, wrapping to 0-5.
            ScreenManager.Song = (ScreenManager.Song + 1) % 6;
            // The swapped-in entry is re-centred for its own width at one third of the viewport
            // height.
            MenuEntries.RemoveAt(0);

            MenuEntries.Insert(0, Songs[ScreenManager.Song]);
            MenuEntries[0].Position = new Vector2((ScreenManager.GraphicsDevice.Viewport.Width - MenuEntries[0].GetWidth(this, FontSize)) / 2f, ScreenManager.GraphicsDevice.Viewport.Height / 3f);

            try
            {
                // Playback is stopped first so that the no-music entry, which skips Play, leaves
                // silence; any exception from the media calls is caught and ignored.
                MediaPlayer.Stop();
                MediaPlayer.IsRepeating = true;
                int songSelect = ScreenManager.Song;
                Song song = ScreenManager.song1;
                // The random entry draws 0 to 3 each time it is chosen, so the stored Song stays 4
                // while the track varies.
                if (songSelect == 4)
                    songSelect = random.Next(0, 4);
                if (songSelect == 1)
                    song = ScreenManager.song2;
                if (songSelect == 2)
                    song = ScreenManager.song3;
                if (songSelect == 3)
                    song = ScreenManager.song4;
                // Values 0 to 4 play a track; 5 leaves the player stopped.
                if (songSelect < 5)
                    MediaPlayer.Play(song);

            }
            catch
            {
   
            }

        }
        /// <summary>
        /// Flips ScreenManager.Effects and replaces row 2 with the ON or OFF entry to match.
        /// </summary>
        private void effectsEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            ScreenManager.Effects = !ScreenManager.Effects;
            MenuEntries.RemoveAt(2);

            if (ScreenManager.Effects)
                MenuEntries.Insert(2, effectsOnEntry);
            else
                MenuEntries.Insert(2, effectsOffEntry);

            // Rows sit FontSize * 1.5 apart below the one-third line, so row 2 is placed two row
            // heights down.
            MenuEntries[2].Position = new Vector2((ScreenManager.GraphicsDevice.Viewport.Width - MenuEntries[2].GetWidth(this, FontSize)) / 2f, ScreenManager.GraphicsDevice.Viewport.Height / 3f + 2 * FontSize*1.5f);

        }

        
        /// <summary>
        /// Moves the highlight down one row, wrapping from the last row to the first.
        /// </summary>
        void AdvanceSelection(object sender, PlayerIndexEventArgs e)
        {
            selectedEntry++;

            if (selectedEntry >= menuEntries.Count)
                selectedEntry = 0;
        }
    }
}
