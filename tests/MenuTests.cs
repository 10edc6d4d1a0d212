/*
 * Checks the menus on the shared game in two ways: by pressing keys through whole frames, and by
 * calling HandleInput directly with a built InputState, which skips frame timing. Held builds that
 * state for player one; passing false copies the current keys into the last keys, so the key
 * counts as held rather than newly pressed. Song, Effects and MediaPlayer.Volume outlast each
 * test, so tests set them before checking and put them back after changing them.
 */
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using MonsterWisp;
using Xunit;

public class MenuTests
{
    [Fact]
    public void TrialMessageAcceptedOrCancelledGoesOnToTheLevelSelect()
    {
        GameHost.Run(game =>
        {
            // The same path runs once for accepting the trial message and once for cancelling it.
            foreach (Keys answer in new[] { Keys.Enter, Keys.Escape })
            {
                game.Start(PlayerIndex.One, new MainMenuScreen());
                game.Frames(1);
                game.Press(Keys.Enter);
                Assert.IsType<MessageBoxScreen>(game.Top());
                game.Press(answer);
                Assert.True(game.FramesUntil(() => game.Top() is LevelSelectScreen, 10));
                // The level select is on top, and the main menu must be the only other screen left
                // below it.
                Assert.IsType<MainMenuScreen>(Assert.Single(game.Manager().GetScreens(), s => !(s is LevelSelectScreen)));
            }
        });
    }

    [Fact]
    public void OptionsChangeTheSongAndVolumeAndGoBack()
    {
        GameHost.Run(game =>
        {
            ScreenManager manager = game.Manager();
            // Song starts at 0 because the manager, and the song chosen in earlier tests, are kept
            // for the whole run.
            manager.Song = 0;
            game.Start(PlayerIndex.One, new MainMenuScreen(), new MusicMenuScreen());
            game.Frames(1);
            MediaPlayer.Volume = 0.5f;
            game.Press(Keys.Right);
            Assert.Equal(1, manager.Song);
            // Moving to song index 1 also puts song2 in the player's queue.
            Assert.Same(manager.song2, MediaPlayer.Queue.ActiveSong);
            game.Press(Keys.Down);
            // Volume 0.5 lowered one step shows 45, a step of 5.
            game.Press(Keys.Left);
            Assert.Equal("- 45 +", ((MenuScreen)game.Top()).Get<List<MenuEntry>>("menuEntries")[1].Text);
            game.Press(Keys.Down);
            // Two more Downs reach the last entry, whose Enter goes back to the main menu.
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.IsType<MainMenuScreen>(game.Top());
        });
    }

    static InputState Held(Keys key, bool isNew)
    {
        InputState input = new InputState();
        input.CurrentKeyboardStates[0] = new KeyboardState(key);
        if (!isNew)
            input.LastKeyboardStates[0] = input.CurrentKeyboardStates[0];
        return input;
    }

    static string Row(MusicMenuScreen options, int row)
    {
        return options.Get<List<MenuEntry>>("menuEntries")[row].Text;
    }

    [Fact]
    public void OptionRowsWrapClampRepeatAndToggle()
    {
        GameHost.Run(game =>
        {
            ScreenManager manager = game.Manager();
            manager.Song = 0;
            MusicMenuScreen options = new MusicMenuScreen();
            game.Start(PlayerIndex.One, options);
            GameTime time = new GameTime();

            options.HandleInput(Held(Keys.Left, true), time);
            // Left from the first song wraps round to No Music, and Right from there wraps back to
            // Song 1.
            Assert.Equal("<- No Music ->", Row(options, 0));
            options.HandleInput(Held(Keys.Right, true), time);
            Assert.Equal("<- Song 1 ->", Row(options, 0));

            options.Set("selectedEntry", 1);
            MediaPlayer.Volume = 0.98f;
            options.HandleInput(Held(Keys.Right, true), time);
            // 0.98 plus a step of 5 is capped at 100; 0.02 minus a step is held at 0.
            Assert.Equal("- 100 +", Row(options, 1));
            MediaPlayer.Volume = 0.02f;
            options.HandleInput(Held(Keys.Left, true), time);
            Assert.Equal("- 0 +", Row(options, 1));

            // Held past 30 updates, the volume steps on every fifth: first on the 35th.
            for (int i = 1; i <= 34; i++)
                options.HandleInput(Held(Keys.Right, false), time);
            // No step has happened yet after 34 held updates.
            Assert.Equal(0f, MediaPlayer.Volume);
            options.HandleInput(Held(Keys.Right, false), time);
            Assert.Equal("- 5 +", Row(options, 1));
            // Volume is a shared MediaPlayer setting, so it is put back to a middle value.
            MediaPlayer.Volume = 0.5f;

            options.Set("selectedEntry", 2);
            options.HandleInput(Held(Keys.Right, true), time);
            // Right switches effects off and Left switches them on, and the row text changes with
            // each.
            Assert.False(manager.Effects);
            Assert.Equal("<- Sound FX OFF", Row(options, 2));
            options.HandleInput(Held(Keys.Left, true), time);
            Assert.True(manager.Effects);
            Assert.Equal("Sound FX ON ->", Row(options, 2));
        });
    }

    [Fact]
    public void CreditsAnimateAndCancelReturns()
    {
        GameHost.Run(game =>
        {
            CreditsScreen credits = new CreditsScreen();
            game.Start(PlayerIndex.One, new MainMenuScreen(), credits);
            // Thirty-five frames move the credits on to animation frame 1.
            game.Frames(35);
            Assert.Equal(1, credits.Get<int>("Frame"));
            game.Press(Keys.Escape);
            Assert.IsType<MainMenuScreen>(game.Top());
        });
    }

    [Fact]
    public void MusicStartsOnTrackOneAndRandomPicksATrackPerLevel()
    {
        GameHost.Run(game =>
        {
            // Start with no screens just empties the stack; LoadContent is private, so it is
            // invoked through reflection.
            ScreenManager manager = game.Start(null);
            typeof(ScreenManager).GetMethod("LoadContent", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, null);
            Song[] songs = { manager.song1, manager.song2, manager.song3, manager.song4 };
            // All four song fields must be loaded and different from each other.
            Assert.Equal(4, songs.Distinct().Count(s => s != null));
            Assert.Same(manager.song1, MediaPlayer.Queue.ActiveSong);
            Assert.True(MediaPlayer.IsRepeating);

            manager.Song = 4;
            // Stopping first means that Playing below can only come from the gameplay screen
            // starting the music; with Song 4 it picks one of the four songs.
            MediaPlayer.Stop();
            game.Start(PlayerIndex.One, new GameplayScreen(2));
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            Assert.Contains(MediaPlayer.Queue.ActiveSong, songs);

            manager.Song = 5;
            MediaPlayer.Stop();
            game.Start(PlayerIndex.One, new GameplayScreen(2));
            // With Song 5, adding a level starts no music.
            Assert.Equal(MediaState.Stopped, MediaPlayer.State);
        });
    }

    [Fact]
    public void SlowLoadingWaitsForTheScreensBeforeItThenTheGameDrawsOn()
    {
        GameHost.Run(game =>
        {
            ScreenManager manager = game.Start(PlayerIndex.One, new MainMenuScreen());
            // With the slow flag the loading screen holds back while other screens are still
            // shown; the message box added above it keeps it waiting for five frames.
            LoadingScreen.Load(manager, true, PlayerIndex.One, new CreditsScreen());
            LoadingScreen loading = (LoadingScreen)game.Top();
            MessageBoxScreen message = new MessageBoxScreen();
            manager.AddScreen(message, PlayerIndex.One);
            game.Frames(5);
            Assert.DoesNotContain(manager.GetScreens(), s => s is CreditsScreen);

            message.ExitScreen();
            // Once the message exits, credits arrive within five frames, and the loading screen
            // and its background thread are gone.
            Assert.True(game.FramesUntil(() => game.Top() is CreditsScreen, 5));
            Assert.DoesNotContain(loading, manager.GetScreens());
            Assert.False(loading.Get<Thread>("backgroundThread").IsAlive);
            game.Frames(5);
            // The array covers the whole back buffer so the read can fill it; one bright red pixel
            // shows the game drew again after loading.
            Color[] pixels = new Color[1280 * 720];
            game.GraphicsDevice.GetBackBufferData(pixels);
            Assert.Contains(pixels, p => p.R > 128);
        });
    }
}
