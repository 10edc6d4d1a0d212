/*
 * Walks a player through sign-in, the save device and saving scores. Every GameHost.Run signs
 * player one in first, so SignInThroughPressStart only has to press Enter to reach the main menu.
 * The save test points storage at a new temp folder through XDG_DATA_HOME and turns trial mode off
 * only around the save, since both settings outlast the test.
 */
using EasyStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using MonsterWisp;
using Xunit;

public class ProfileTests
{
    /// <summary>
    /// Press start through to the main menu, as a player does.
    /// </summary>
    static ScreenManager SignInThroughPressStart(Game game)
    {
        // No controlling player is given, since the press-start screen takes whoever presses
        // Enter.
        ScreenManager manager = game.Start(null, new PressStartScreen());
        game.Frames(1);
        game.Press(Keys.Enter);
        Assert.True(game.FramesUntil(() => game.Top() is MainMenuScreen, 10));
        return manager;
    }

    [Fact]
    public void PressStartSignsInCreatesTheSaveDeviceAndOpensTheMainMenu()
    {
        GameHost.Run(game =>
        {
            PressStartScreen first = new PressStartScreen();
            game.Start(null, first);
            game.Frames(1);
            game.Press(Keys.Escape);
            // Escape on the press-start screen swaps it for a new instance, which is then the only
            // screen.
            Assert.NotSame(first, Assert.IsType<PressStartScreen>(Assert.Single(game.Manager().GetScreens())));

            ScreenManager manager = SignInThroughPressStart(game);
            // One PlayerSaveDevice component exists, and both the manager and Global hold that
            // same object.
            PlayerSaveDevice device = Assert.Single(game.Components.OfType<PlayerSaveDevice>());
            Assert.Same(device, manager.saveDevice);
            Assert.Same(device, Global.SaveDevice);
            Assert.True(device.IsReady);
            // Player one pressed Enter, so the main menu is controlled by player one.
            Assert.Equal(PlayerIndex.One, Assert.Single(manager.GetScreens()).ControllingPlayer);
        });
    }

    [Fact]
    public void BestScoresAreSavedAndLoadedBackOnlyInTheFullGame()
    {
        string folder = Path.Combine(Path.GetTempPath(), "MonsterWispTests" + Guid.NewGuid());
        string file = Path.Combine(folder, Global.containerName, Global.fileName_game);
        // The folder is set before Run so that the save code on the host thread writes into it.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        GameHost.Run(game =>
        {
            ScreenManager manager = SignInThroughPressStart(game);

            game.Start(PlayerIndex.One, new ScoreScreen(4, TimeSpan.FromSeconds(60), 6, 180, 4, 6, "You Win!", 50));
            game.Frames(1);
            // In trial mode the score screen writes no file.
            Assert.False(File.Exists(file));

            Guide.SimulateTrialMode = false;
            try
            {
                game.Start(PlayerIndex.One, new ScoreScreen(4, TimeSpan.FromSeconds(60), 6, 180, 4, 6, "You Win!", 50));
                game.Frames(1);
            }
            finally
            {
                Guide.SimulateTrialMode = true;
            }
            Assert.True(File.Exists(file));

            // Fresh scores mean the values below can only come from loading the file again.
            manager.highScores = new HighScores();
            game.Start(PlayerIndex.One, new LevelSelectScreen());
            // Level 4 is index 3; 6 wisps in 60 s give 600 − 5 × 60 = 300, with three stars.
            Assert.Equal(3, manager.highScores.stars[3]);
            Assert.Equal(300, manager.highScores.highScores[3]);
        });
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
        Directory.Delete(folder, true);
    }

    [Fact]
    public void SigningOutClearsScoresDropsTheDeviceAndReturnsToPressStart()
    {
        GameHost.Run(game =>
        {
            ScreenManager manager = SignInThroughPressStart(game);
            // Non-zero scores are set so that clearing them on sign-out can be seen.
            manager.highScores.stars[0] = 2;
            manager.highScores.highScores[0] = 500;
            game.Start(PlayerIndex.One, new MainMenuScreen(), new CreditsScreen());

            // Signing out clears the scores and removes the save device at once; the return to
            // press start shows up after the next frame.
            Gamer.SignedInGamers[PlayerIndex.One].SignOut();

            Assert.Equal(0, manager.highScores.stars[0]);
            Assert.Equal(0, manager.highScores.highScores[0]);
            Assert.Null(Global.SaveDevice);
            Assert.Null(manager.saveDevice);
            Assert.Empty(game.Components.OfType<PlayerSaveDevice>());
            game.Frames(1);
            Assert.IsType<PressStartScreen>(game.Top());
        });
    }
}
