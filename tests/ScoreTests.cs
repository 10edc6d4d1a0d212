/*
 * Checks how a level ends, and how the score screen works out and keeps the score and stars. Some
 * tests play a level through frames; others set the gameplay fields directly and call LevelEnds,
 * or build a ScoreScreen with given wisps and seconds. The score is wisps × 100 − 5 × seconds.
 * Tests that check best scores give the manager new HighScores first, since it outlasts each test.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonsterWisp;
using Xunit;

public class ScoreTests
{
    [Fact]
    public void AllWispsHomeWinsAndTheScoreScreenShowsTheScore()
    {
        GameHost.Run(game =>
        {
            GameplayScreen gameplay = game.Play(2);
            // Seventy frames run before the wisps are moved, so the level is well under way.
            game.Frames(70);
            Vector2 home = gameplay.Get<CircleObject>("home").Position;
            foreach (CircleObject wisp in gameplay.Get<List<CircleObject>>("rescuees"))
                wisp.Destination = home + new Vector2(60, 0);
            Assert.True(game.FramesUntil(() => game.Top() is ScoreScreen, 200));
            ScoreScreen score = (ScoreScreen)game.Top();
            Assert.Equal("You Win!", score.Get<string>("message"));
            TimeSpan time = gameplay.Get<TimeSpan>("time");
            // With all six wisps home the score is 600 − 5 × the whole seconds the level took,
            // read from the screen's own timer.
            Assert.Equal(600 - 5 * (int)time.TotalSeconds, score.Get<int>("score"));
            Assert.Equal(3, score.Get<int>("stars"));
        });
    }

    [Theory]
    [InlineData(6, 6, 10, "You Win!")]
    [InlineData(4, 0, 10, "You Win!")]
    [InlineData(4, 2, 10, null)]
    [InlineData(4, 2, 210, "You Win!")]
    [InlineData(3, 0, 10, "Too Many Wisps Lost.")]
    [InlineData(2, 6, 210, "Out of Time.")]
    public void LevelEndsByItsRules(int home, int onTheGround, int seconds, string message)
    {
        GameHost.Run(game =>
        {
            GameplayScreen gameplay = new GameplayScreen(2);
            game.Start(PlayerIndex.One, gameplay);
            gameplay.Set("wispsRescued", home);
            // Level 2 has six wisps, so this keeps only the first onTheGround of them.
            gameplay.Get<List<CircleObject>>("rescuees").RemoveRange(onTheGround, 6 - onTheGround);
            gameplay.Set("time", TimeSpan.FromSeconds(seconds));
            gameplay.LevelEnds(new GameTime());
            // A null message means the level goes on, and the gameplay screen stays on top.
            if (message == null)
                Assert.Same(gameplay, game.Top());
            else
                Assert.Equal(message, Assert.IsType<ScoreScreen>(game.Top()).Get<string>("message"));
        });
    }

    [Theory]
    [InlineData(3, 100, 60, 0)]
    [InlineData(4, 200, 190, 1)]
    [InlineData(4, 200, 150, 2)]
    [InlineData(6, 200, 150, 2)]
    [InlineData(6, 180, 150, 3)]
    [InlineData(6, 100, 0, 0)]
    public void StarsFollowWispsAndTimes(int wisps, double seconds, int timeMinWisps, int stars)
    {
        GameHost.Run(game =>
        {
            // New HighScores, so earlier tests can't raise the stars recorded for level 1.
            game.Manager().highScores = new HighScores();
            ScoreScreen score = new ScoreScreen(1, TimeSpan.FromSeconds(seconds), wisps, 180, 4, 6, "You Win!", timeMinWisps);
            game.Start(PlayerIndex.One, score);
            Assert.Equal(stars, score.Get<int>("stars"));
            // For example, 6 wisps in 180 s score 600 − 900 = −300 and still earn three stars,
            // while 200 s earns only two.
            Assert.Equal(wisps * 100 - 5 * (int)seconds, score.Get<int>("score"));
            Assert.Equal(stars, game.Manager().highScores.stars[0]);
        });
    }

    [Fact]
    public void BestScoreAndStarsOnlyRise()
    {
        GameHost.Run(game =>
        {
            HighScores best = game.Manager().highScores = new HighScores();
            game.Start(PlayerIndex.One, new ScoreScreen(2, TimeSpan.FromSeconds(100), 6, 180, 4, 6, "You Win!", 50));
            // 6 wisps in 100 s score 600 − 500 = 100.
            Assert.Equal(100, best.highScores[1]);
            game.Start(PlayerIndex.One, new ScoreScreen(2, TimeSpan.FromSeconds(200), 4, 180, 4, 6, "You Win!", 190));
            // 4 wisps in 200 s score 400 − 1000 = −600, so the best stays at 100 and the stars
            // stay at 3.
            Assert.Equal(100, best.highScores[1]);
            Assert.Equal(3, best.stars[1]);
            game.Start(PlayerIndex.One, new ScoreScreen(2, TimeSpan.FromSeconds(20), 4, 180, 4, 6, "You Win!", 19));
            // 4 wisps in 20 s score 400 − 100 = 300, which beats 100 and replaces it.
            Assert.Equal(300, best.highScores[1]);
            Assert.Equal(3, best.stars[1]);
        });
    }

    [Fact]
    public void PlayNextLevelIsGreyWithoutAStarAndOnTheLastLevel()
    {
        GameHost.Run(game =>
        {
            ScoreScreen score = new ScoreScreen(3, TimeSpan.FromSeconds(100), 2, 180, 4, 6, "Too Many Wisps Lost.", 0);
            game.Start(PlayerIndex.One, score);
            // Twenty-five frames pass before input is taken; two Up presses then end on entry 1,
            // so the greyed next-level entry is passed over.
            game.Frames(25);
            game.Press(Keys.Up);
            game.Press(Keys.Up);
            Assert.Equal(1, score.Get<int>("selectedEntry"));

            score = new ScoreScreen(25, TimeSpan.FromSeconds(100), 6, 180, 4, 6, "You Win!", 50);
            game.Start(PlayerIndex.One, score);
            // On level 25 the message is replaced, and the selection starts on entry 1.
            Assert.Equal("Congratulations! You WIN!", score.Get<string>("message"));
            game.Frames(25);
            Assert.Equal(1, score.Get<int>("selectedEntry"));
            // Select on the first update that takes input replays the level, not the greyed next one.
            score = new ScoreScreen(3, TimeSpan.FromSeconds(100), 2, 180, 4, 6, "Too Many Wisps Lost.", 0);
            game.Start(PlayerIndex.One, score);
            // Presetting counter to 20 makes the Enter press land on the first update that takes
            // input.
            score.Set("counter", 20);
            game.Press(Keys.Enter);
            Assert.True(game.FramesUntil(() => game.Manager().GetScreens().Any(s => s is GameplayScreen), 10));
            // The replayed level is the same level 3.
            Assert.Equal(3, game.Manager().GetScreens().OfType<GameplayScreen>().Single().level);
        });
    }

    [Fact]
    public void PlayNextLevelLoadsTheNextLevel()
    {
        GameHost.Run(game =>
        {
            game.Start(PlayerIndex.One, new ScoreScreen(3, TimeSpan.FromSeconds(100), 6, 180, 4, 6, "You Win!", 50));
            game.Frames(25);
            game.Press(Keys.Enter);
            Assert.True(game.FramesUntil(() => game.Manager().GetScreens().Any(s => s is GameplayScreen), 10));
            // Winning level 3 and choosing the next level loads level 4.
            Assert.Equal(4, game.Manager().GetScreens().OfType<GameplayScreen>().Single().level);
        });
    }
}
