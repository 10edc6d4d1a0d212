using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonsterWisp;
using Xunit;

public class StartTests
{
    [Fact]
    public void LogoHandsOverToPressStart()
    {
        GameHost.Run(game =>
        {
            game.Start(null, new LogoScreen());
            game.Frames(100);
            Assert.IsType<LogoScreen>(game.Top());
            Assert.True(game.FramesUntil(() => game.Top() is PressStartScreen, 600));
            Assert.Single(game.Manager().GetScreens());
            Assert.True(game.IsActive);
        });
    }
}
