/*
 * Drives the menu screens through GameHost, which starts a screen stack, advances frames and feeds
 * key presses, then inspects the screen manager and private fields read by name through Get. Each
 * test starts from a main menu with one screen above it, or from a running level through Play, and
 * checks which screen is on top after the input.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonsterWisp;
using Xunit;

public class ScreenTests
{
    [Fact]
    public void LevelSelectStartsTheChosenLevelThroughTheLoadingScreen()
    {
        GameHost.Run(game =>
        {
            game.Start(PlayerIndex.One, new MainMenuScreen(), new LevelSelectScreen());
            game.Frames(1);
            // Two Right presses from level 1 select level 3, and after Enter the loading screen
            // must be the only screen left.
            game.Press(Keys.Right);
            game.Press(Keys.Right);
            game.Keys(Keys.Enter);
            game.Frames(1);
            Assert.IsType<LoadingScreen>(Assert.Single(game.Manager().GetScreens()));
            game.Keys();
            // The loading screen gets up to ten frames to hand over to gameplay, and level 3 must
            // then hold six rescuees.
            Assert.True(game.FramesUntil(() => game.Manager().GetScreens().Any(s => s is GameplayScreen), 10));
            GameplayScreen gameplay = game.Manager().GetScreens().OfType<GameplayScreen>().Single();
            Assert.Equal(3, gameplay.level);
            Assert.Equal(6, gameplay.Get<List<CircleObject>>("rescuees").Count);
        });
    }

    [Fact]
    public void LevelSelectWrapsAndCancelReturnsToTheMainMenu()
    {
        GameHost.Run(game =>
        {
            game.Start(PlayerIndex.One, new MainMenuScreen(), new LevelSelectScreen());
            game.Frames(1);
            // Left from level 1 wraps round to 25, and Right from 25 wraps back to 1.
            game.Press(Keys.Left);
            Assert.Equal(25, game.Top().Get<int>("level"));
            game.Press(Keys.Right);
            Assert.Equal(1, game.Top().Get<int>("level"));
            game.Press(Keys.Escape);
            Assert.IsType<MainMenuScreen>(game.Top());
        });
    }

    [Fact]
    public void PauseMenuEndsTheLevelEarlyOrRestartsIt()
    {
        GameHost.Run(game =>
        {
            GameplayScreen gameplay = game.Play(2);
            game.Frames(70);
            game.Press(Keys.Escape);
            Assert.IsType<PauseMenuScreen>(game.Top());
            // In the pause menu, two Down presses pick the entry that ends the level and opens a
            // score screen.
            game.Press(Keys.Down);
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.Equal("Level Ended Early", Assert.IsType<ScoreScreen>(game.Top()).Get<string>("message"));

            gameplay = game.Play(2);
            game.Press(Keys.Escape);
            // One Down selects restart, which must build a new GameplayScreen for the same level
            // rather than reuse the old one.
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.True(game.FramesUntil(() => game.Manager().GetScreens().Any(s => s is GameplayScreen), 10));
            GameplayScreen restarted = game.Manager().GetScreens().OfType<GameplayScreen>().Single();
            Assert.NotSame(gameplay, restarted);
            Assert.Equal(2, restarted.level);
        });
    }

    [Fact]
    public void UnpluggingThePadPauses()
    {
        GameHost.Run(game =>
        {
            GameplayScreen gameplay = game.Play(2);
            // Pad 0 is flagged as connected on the previous read, so the gameplay screen sees that
            // pad drop and pushes the pause menu itself.
            InputState input = new InputState();
            input.GamePadWasConnected[0] = true;
            gameplay.HandleInput(input, new GameTime());
            Assert.IsType<PauseMenuScreen>(game.Top());
        });
    }

    [Fact]
    public void PauseMenuResumesOnCancel()
    {
        GameHost.Run(game =>
        {
            GameplayScreen gameplay = game.Play(2);
            // The first Escape opens the pause menu and the second cancels it, which leaves the
            // same gameplay instance on top.
            game.Press(Keys.Escape);
            game.Press(Keys.Escape);
            Assert.Same(gameplay, game.Top());
        });
    }

    [Fact]
    public void InstructionsStepThroughThePagesAndCancelReturns()
    {
        GameHost.Run(game =>
        {
            game.Start(PlayerIndex.One, new MainMenuScreen(), new InstructionsScreen());
            game.Frames(1);
            game.Press(Keys.Enter);
            // Right and Left each move one page, from 2 back to 1.
            game.Press(Keys.Right);
            Assert.Equal(2, game.Top().Get<int>("page"));
            game.Press(Keys.Left);
            Assert.Equal(1, game.Top().Get<int>("page"));
            game.Press(Keys.Escape);
            Assert.IsType<MainMenuScreen>(game.Top());
        });
    }
}
