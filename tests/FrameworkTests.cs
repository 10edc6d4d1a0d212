/*
 * Checks screen flow through a hosted game, and input rules directly on InputState. The GameHost
 * tests start a screen, advance frames and press keys, then inspect the top screen or private
 * fields. The InputState tests set the state arrays by hand without calling Update, so no real
 * device is read.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonsterWisp;
using Xunit;

public class FrameworkTests
{
    [Fact]
    public void LogoHandsOverToPressStart()
    {
        GameHost.Run(game =>
        {
            game.Start(null, new LogoScreen());
            game.Frames(30);
            Assert.IsType<LogoScreen>(game.Top());
            // Within 600 more frames the logo gives way to the press-start screen, which is then
            // the only screen.
            Assert.True(game.FramesUntil(() => game.Top() is PressStartScreen, 600));
            Assert.Single(game.Manager().GetScreens());
        });
    }

    [Fact]
    public void MainMenuOpensTheChosenScreenAndCancelReturnsToPressStart()
    {
        GameHost.Run(game =>
        {
            game.Start(PlayerIndex.One, new MainMenuScreen());
            game.Frames(1);
            // The selection persists across the music menu visit: two Downs reach the third entry,
            // and the later single Down reaches the fourth, the credits.
            game.Press(Keys.Down);
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.IsType<MusicMenuScreen>(game.Top());
            game.Press(Keys.Escape);
            Assert.IsType<MainMenuScreen>(game.Top());
            game.Press(Keys.Down);
            game.Press(Keys.Enter);
            Assert.IsType<CreditsScreen>(game.Top());
            game.Press(Keys.Escape);
            // The first Escape closes the credits and the second cancels the main menu, leaving
            // only the press-start screen.
            game.Press(Keys.Escape);
            Assert.IsType<PressStartScreen>(Assert.Single(game.Manager().GetScreens()));
        });
    }

    [Fact]
    public void MainMenuButterflyLandsOnASpotRestsAndFliesOn()
    {
        GameHost.Run(game =>
        {
            MainMenuScreen menu = new MainMenuScreen();
            game.Start(PlayerIndex.One, menu);
            CircleObject butterfly = menu.Get<CircleObject>("butterfly");
            Vector2[] spots = menu.Get<Vector2[]>("positions");
            // Each update advances 16 ms, and up to 2000 updates are allowed for the butterfly to
            // reach its destination.
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
            for (int i = 0; i < 2000 && butterfly.Position != butterfly.Destination; i++)
                menu.Update(frame, false, false);
            Assert.Contains(butterfly.Position, spots);
            // On landing isActive is 20 and counts down; at zero a new destination among the spots
            // is chosen, away from the current position.
            Assert.Equal(20, butterfly.isActive);
            while (butterfly.isActive > 0)
                menu.Update(frame, false, false);
            Assert.Contains(butterfly.Destination, spots);
            Assert.NotEqual(butterfly.Position, butterfly.Destination);
        });
    }

    [Fact]
    public void ExitEndsTheGame()
    {
        GameHost.Run(game =>
        {
            game.Start(PlayerIndex.One, new MainMenuScreen());
            game.Frames(1);
            // Up from the first entry wraps to the last, Exit.
            game.Press(Keys.Up);
            object platform = game.Get<object>("Platform");
            Assert.Equal(0, platform.Get<int>("_isExiting"));
            game.Press(Keys.Enter);
            Assert.Equal(1, platform.Get<int>("_isExiting"));
            platform.Set("_isExiting", 0);
        });
    }

    [Fact]
    public void APressCountsOnlyOnTheUpdateTheKeyGoesDown()
    {
        InputState input = new InputState();
        PlayerIndex player;
        input.CurrentKeyboardStates[0] = new KeyboardState(Keys.Enter);
        Assert.True(input.IsMenuSelect(PlayerIndex.One, out player));
        // Copying current into last imitates the next frame with Enter still down: no new press,
        // but still held.
        input.LastKeyboardStates[0] = input.CurrentKeyboardStates[0];
        Assert.False(input.IsMenuSelect(PlayerIndex.One, out player));
        Assert.True(input.IsKeyHeldDown(Keys.Enter, PlayerIndex.One));
    }

    [Fact]
    public void AnyPlayerAnswersWithThePlayerWhoPressed()
    {
        InputState input = new InputState();
        PlayerIndex player;
        input.CurrentGamePadStates[2] = new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(Buttons.B), new GamePadDPad());
        // Only pad slot 2 has B down, so the any-player search reports PlayerIndex.Three, while
        // player One alone sees nothing.
        Assert.True(input.IsMenuCancel(null, out player));
        Assert.Equal(PlayerIndex.Three, player);
        Assert.False(input.IsMenuCancel(PlayerIndex.One, out player));
    }
}
