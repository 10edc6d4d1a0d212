/*
 * Drives level screens through the shared game that GameHost runs. Each test starts a level, reads
 * and writes the screen's private fields by name with Get and Set, holds or presses keys, runs
 * frames, then checks the lists the screen keeps. Play dismisses the opening tips by pressing
 * Space until the gameplay screen is back on top. PlayWithTrail also pads the player trail so
 * picked-up wisps have points to follow. PickUp moves the player onto a spot and presses Space,
 * the pick-up key these tests use. Field names passed to Get and Set must match the screen's own
 * fields exactly, or the lookup fails.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MonsterWisp;
using Xunit;

public class GameplayTests
{
    [Fact]
    public void PlayerWalksToAWispPicksItUpAndItFollowsTheTrail()
    {
        GameHost.Run(game =>
        {
            GameplayScreen gameplay = game.Play(1);
            // This is the screen's own player object, so its Position shows every move the screen
            // makes without reading the field again.
            CircleObject player = gameplay.Get<CircleObject>("player");
            Vector2 start = player.Position;
            // Up stays held across frames until game.Keys() with no keys releases it; FramesUntil
            // stops early once a TipBoxScreen covers the level, with 120 frames as the limit.
            game.Keys(Keys.Up);
            Assert.True(game.FramesUntil(() => game.Top() is TipBoxScreen, 120));
            game.Keys();
            // Y shrinks going up, so the player must have gone more than 250 units up before the
            // tip opened.
            Assert.True(player.Position.Y < start.Y - 250);
            while (game.Top() != gameplay)
                game.Press(Keys.Space);
            // A step closer, since the wisp bobs about where it was first touched.
            game.Keys(Keys.Up);
            // Press then swaps the held Up for Space for one frame and releases all keys for the
            // next, so the pick-up happens after two extra frames of walking.
            game.Frames(2);
            game.Press(Keys.Space);
            // Assert.Single also checks that exactly one wisp was picked up; the first wisp
            // reached on level 1 is the red one.
            CircleObject follower = Assert.Single(gameplay.Get<List<CircleObject>>("followers"));
            Assert.Equal(Color.Red, follower.Color);
            // Twenty frames of walking down add trail points, so the follower is well past the
            // stage of waiting at the trail's start.
            game.Keys(Keys.Down);
            game.Frames(20);
            game.Keys();
            // No frame runs after the keys are released, so the trail and the follower are read in
            // the same state the last frame left them.
            List<Vector2> trail = gameplay.Get<List<Vector2>>("playerTrail");
            // The follower sits exactly on the trail point 14 entries from the end, a fixed lag
            // behind the player.
            Assert.Equal(trail[trail.Count - 14], follower.Position);
        });
    }

    [Fact]
    public void AWispPickedUpBeforeTheTrailIsLongWaitsAtItsStart()
    {
        GameHost.Run(game =>
        {
            GameplayScreen gameplay = game.Play(2);
            // The start is read before PickUp moves the player, because that move itself changes
            // Position.
            Vector2 start = gameplay.Get<CircleObject>("player").Position;
            PickUp(game, gameplay, 384, 1344);
            // On a fresh level the trail is still short, so the new follower is placed on the
            // player's starting point instead of a point 14 entries back.
            Assert.Equal(start, Assert.Single(gameplay.Get<List<CircleObject>>("followers")).Position);
        });
    }

    [Fact]
    public void LevelOneDataBuildsTheWholeMaze()
    {
        GameHost.Run(game =>
        {
            // No frame is run; the test expects the level's objects to be built as soon as the
            // screen is added.
            GameplayScreen gameplay = new GameplayScreen(1);
            game.Start(PlayerIndex.One, gameplay);
            List<CircleObject> rocks = gameplay.Get<List<CircleObject>>("rocks");
            Assert.Equal(77, rocks.Count);
            // The jump "R10241536" places no rock; the next step down lands at (1024, 1664).
            Assert.Equal(new Vector2(1024, 1408), rocks[65].Position);
            // A distance check instead of equality, since this rock's spot comes from float steps
            // and may be off by rounding.
            Assert.True(Vector2.Distance(new Vector2(1024, 1664), rocks[66].Position) < 0.01f);
            Assert.Equal(3, gameplay.Get<List<CircleObject>>("trees").Count);
            // Colour codes are compared in list order, so the order the level data lists its wisps
            // matters too.
            Assert.Equal(new[] { "100", "010", "100", "000", "001", "101" }, gameplay.Get<List<CircleObject>>("rescuees").Select(w => w.colorCode));
            Assert.Equal(2, gameplay.Get<List<CircleObject>>("butterflies").Count);
            Assert.Equal(2, gameplay.Get<List<CircleObject>>("bugs").Count);
            Assert.Single(gameplay.Get<List<CircleObject>>("wispTraps"));
            List<Flower> flowers = gameplay.Get<List<Flower>>("flowers");
            Assert.Equal(12, flowers.Count);
            // Character 11 is the reflect flag, character 15 the closed flag.
            Assert.All(flowers.Take(4), f => Assert.True(f.IsClosed && !f.IsReflect));
            // Flowers 8 to 11 are the open reflecting ones; flowers 4 to 7 are left for the gate
            // test below.
            Assert.All(flowers.Skip(8), f => Assert.True(!f.IsClosed && f.IsReflect));
        });
    }

    /// <summary>
    /// A level with a long trail behind the start, so followers have room at once.
    /// </summary>
    static GameplayScreen PlayWithTrail(Game game)
    {
        GameplayScreen gameplay = game.Play(2);
        List<Vector2> trail = gameplay.Get<List<Vector2>>("playerTrail");
        // The 100 copies of the first point are appended, so the entries near the end that
        // followers read all equal that first point, and there is room for every follower at once.
        trail.AddRange(Enumerable.Repeat(trail[0], 100));
        return gameplay;
    }

    static void PickUp(Game game, GameplayScreen gameplay, float x, float y)
    {
        // MoveTo moves the collision circles with the position, so the next frame's checks see the
        // player at the new spot.
        gameplay.Get<CircleObject>("player").MoveTo(x, y);
        game.Press(Keys.Space);
    }

    [Fact]
    public void MixingAColourXorsItIntoTheVineAndAMatchOpensIt()
    {
        GameHost.Run(game =>
        {
            GameplayScreen gameplay = PlayWithTrail(game);
            List<Flower> flowers = gameplay.Get<List<Flower>>("flowers");
            // Waits for every closed flower to reach frame 8 before any mixing, with 400 frames as
            // the limit.
            Assert.True(game.FramesUntil(() => flowers.All(f => !f.IsClosed || f.Frame == 8), 400));
            // The red 100 wisp lies at (384, 1344); the second pick-up supplies the wisp used at
            // the red gate below.
            PickUp(game, gameplay, 384, 1344);
            PickUp(game, gameplay, 1700, 1700);
            List<CircleObject> followers = gameplay.Get<List<CircleObject>>("followers");
            CircleObject first = followers[0];
            CircleObject player = gameplay.Get<CircleObject>("player");

            // Red 100 into the orange 110 gate: yellow 010, still closed.
            player.MoveTo(1536, 1200);
            // One RightShift from no selection picks slot 1, the red wisp; Space at the gate then
            // mixes its colour in.
            game.Press(Keys.RightShift);
            game.Press(Keys.Space);
            Assert.All(flowers.Skip(4).Take(4), f => Assert.True(f.IsClosed && f.colorCode == "010" && f.Color == Color.Yellow));
            Assert.Equal("000", first.colorCode);
            // After mixing, the emptied first follower is in slot 2 and followers[1] in slot 1.
            Assert.Equal(2, first.Direction);
            Assert.Equal(1, followers[1].Direction);

            // Red into the red gate: 000 opens all four flowers, with the vine sound.
            player.MoveTo(850, 1536);
            // RightShift again now lands on the other red wisp.
            game.Press(Keys.RightShift);
            game.Press(Keys.Space);
            Assert.All(flowers.Take(4), f => Assert.False(f.IsClosed));
            // Sounds played are recorded in the SoundEffects list, which is how the vine sound is
            // seen.
            Assert.Contains(gameplay.Get<List<SoundFX>>("SoundEffects"), s => s.soundEffect.Name == "vineOpen");
        });
    }

    [Fact]
    public void FollowersArePickedUpSelectedAndDropped()
    {
        GameHost.Run(game =>
        {
            GameplayScreen gameplay = PlayWithTrail(game);
            List<CircleObject> followers = gameplay.Get<List<CircleObject>>("followers");
            List<CircleObject> rescuees = gameplay.Get<List<CircleObject>>("rescuees");
            CircleObject player = gameplay.Get<CircleObject>("player");
            CircleObject wispSelect = gameplay.Get<CircleObject>("wispSelect");
            // ToList takes the spots first, so the loop does not read the live rescuees list while
            // the pick-ups run frames.
            foreach (Vector2 wisp in rescuees.Select(w => w.Destination).ToList())
                PickUp(game, gameplay, wisp.X, wisp.Y);
            // Slots are numbered 1 to 6 in the order the wisps were picked up.
            Assert.Equal(new float[] { 1, 2, 3, 4, 5, 6 }, followers.Select(f => f.Direction));

            // A seventh wisp is left where it is.
            CircleObject extra = new CircleObject();
            // The extra wisp borrows a follower's texture so it can be built without loading
            // content.
            extra.Initialize(followers[0].objectTexture, new Vector2(600, 1600), Color.White);
            rescuees.Add(extra);
            PickUp(game, gameplay, 600, 1600);
            // The count stays 6 because the follower list holds no more than six wisps.
            Assert.Equal(6, followers.Count);

            // Left from no selection wraps to slot 6; right twice from none selects slot 2.
            game.Press(Keys.LeftShift);
            Assert.Equal(6, wispSelect.isActive);
            game.Press(Keys.RightShift);
            // RightShift from slot 6 goes to 0, which means nothing is selected.
            Assert.Equal(0, wispSelect.isActive);
            game.Press(Keys.RightShift);
            game.Press(Keys.RightShift);
            CircleObject second = followers[1];
            // After two RightShift presses slot 2 is selected, and Enter drops just that wisp.
            game.Press(Keys.Enter);
            // The dropped wisp gets slot 0 and is put back among the rescuees.
            Assert.Equal(0, second.Direction);
            Assert.Contains(second, rescuees);
            // The rest are renumbered 1 to 5 without gaps; sorting first makes the check pass
            // whatever their list order.
            Assert.Equal(new float[] { 1, 2, 3, 4, 5 }, followers.Select(f => f.Direction).OrderBy(d => d));

            // Dropping all sets them round the player, slot n at n * 60 degrees clockwise from up.
            CircleObject third = followers.Single(f => f.Direction == 3);
            // Enter with nothing selected drops every follower.
            game.Press(Keys.Enter);
            Assert.Empty(followers);
            // Slot 3 lies at 3 × 60 = 180 degrees from up, which is straight down; screen Y grows
            // downward, so its spot is 45 units below the player.
            Assert.True(Vector2.Distance(player.Position + new Vector2(0, 45), third.Destination) < 0.01f);
        });
    }

    [Fact]
    public void ABugSnatchesTheFirstFollowerAndATrapEatsOne()
    {
        GameHost.Run(game =>
        {
            GameplayScreen gameplay = PlayWithTrail(game);
            PickUp(game, gameplay, 384, 1344);
            PickUp(game, gameplay, 1344, 1700);
            List<CircleObject> followers = gameplay.Get<List<CircleObject>>("followers");
            List<Vector2> trail = gameplay.Get<List<Vector2>>("playerTrail");
            CircleObject red = followers[0], yellow = followers[1];

            CircleObject bug = gameplay.Get<List<CircleObject>>("bugs")[0];
            // Twenty trail points on the bug put the followers, who read near the end of the
            // trail, onto the bug in one frame.
            trail.AddRange(Enumerable.Repeat(bug.Position, 20));
            game.Frames(1);
            // A Direction of -100 marks the red wisp as snatched; the bug then heads for home, and
            // yellow moves up to slot 1.
            Assert.Equal(-100, red.Direction);
            Assert.Equal(gameplay.Get<CircleObject>("home").Position, bug.Destination);
            Assert.Equal(1, yellow.Direction);

            CircleObject trap = gameplay.Get<List<CircleObject>>("wispTraps")[0];
            // The same trick on the trap; yellow is now the leading follower, and the trap eats it
            // and shows frame 3.
            trail.AddRange(Enumerable.Repeat(trap.Position, 20));
            game.Frames(1);
            Assert.DoesNotContain(yellow, followers);
            Assert.Equal(3, trap.Frame);
        });
    }

    [Fact]
    public void TreesTurnSeeThroughAndBumpOnlyOnceTheSwaySettles()
    {
        GameHost.Run(game =>
        {
            GameplayScreen gameplay = game.Play(2);
            CircleObject tree = gameplay.Get<List<CircleObject>>("trees")[0];
            gameplay.Get<CircleObject>("player").MoveTo(690, 1700);
            // frameElapsedTime is cleared so that the one frame run next starts its frame timer
            // from zero.
            gameplay.Set("frameElapsedTime", 0);
            game.Keys(Keys.Right);
            // One frame of walking right from (690, 1700) bumps the first tree: it sways with a
            // Direction from 2 to 5, turns see-through with alpha 96, and plays its sound.
            game.Frames(1);
            Assert.InRange(tree.Direction, 2, 5);
            Assert.Equal(96, tree.Color.A);
            Assert.Contains(gameplay.Get<List<SoundFX>>("SoundEffects"), s => s.soundEffect.Name == "treeCollision");

            // A sway of -4 is set by hand; another frame with Right still held must leave it
            // alone, because no new bump counts until the sway settles.
            tree.Direction = -4;
            game.Frames(1);
            game.Keys();
            Assert.Equal(-4, tree.Direction);
        });
    }

    [Fact]
    public void ZoomStopsAtTheWholeMapAndAtAQuarterCloser()
    {
        GameHost.Run(game =>
        {
            GameplayScreen gameplay = game.Play(2);
            game.Keys(Keys.Tab);
            // Tab zooms out until scale reaches the whole-map value; the two frames after that
            // show it stops there and does not go past.
            Assert.True(game.FramesUntil(() => gameplay.Get<float>("scale") == 720 / 2048f / 2, 100));
            game.Frames(2);
            Assert.Equal(720 / 2048f / 2, gameplay.Get<float>("scale"));
            game.Keys(Keys.CapsLock);
            // CapsLock zooms back in and must stop exactly at 1.25.
            Assert.True(game.FramesUntil(() => gameplay.Get<float>("scale") == 1.25f, 150));
            game.Frames(2);
            Assert.Equal(1.25f, gameplay.Get<float>("scale"));
        });
    }

    [Fact]
    public void StandingBugsStepThroughAllEightFrames()
    {
        GameHost.Run(game =>
        {
            GameplayScreen gameplay = new GameplayScreen(2);
            game.Start(PlayerIndex.One, gameplay);
            CircleObject bug = gameplay.Get<List<CircleObject>>("bugs")[0];
            bug.Frame = 6;
            // Update is called directly with 260 ms elapsed, enough for the bug's animation to
            // step one frame per call.
            GameTime tick = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(260));
            gameplay.Update(tick, false, false);
            Assert.Equal(7, bug.Frame);
            gameplay.Update(tick, false, false);
            // Frame 7 wraps to 0, so a standing bug uses frames 0 to 7.
            Assert.Equal(0, bug.Frame);
        });
    }

    [Fact]
    public void ASoundIsSkippedWhileOneOfTheSameNamePlaysAndNoneWithEffectsOff()
    {
        GameHost.Run(game =>
        {
            GameplayScreen gameplay = new GameplayScreen(2);
            ScreenManager manager = game.Start(PlayerIndex.One, gameplay);
            List<SoundFX> playing = gameplay.Get<List<SoundFX>>("SoundEffects");
            // At 0.2 s the wispCollect that started at 0 is still playing, so a second one is
            // skipped, while wispHome is added.
            SoundEffectAt(gameplay, "wispCollect", 0);
            SoundEffectAt(gameplay, "wispCollect", 0.2);
            SoundEffectAt(gameplay, "wispHome", 0.2);
            Assert.Equal(new[] { "wispCollect", "wispHome" }, playing.Select(s => s.soundEffect.Name));
            // At 0.6 s wispCollect is accepted again and replaces the old entry: one entry is
            // left, and it starts at 0.6 s.
            SoundEffectAt(gameplay, "wispCollect", 0.6);
            Assert.Equal(TimeSpan.FromSeconds(0.6), playing.Single(s => s.soundEffect.Name == "wispCollect").start);

            // Effects is a setting of the shared manager, so the finally block turns it back on
            // for the tests that follow.
            manager.Effects = false;
            try
            {
                SoundEffectAt(gameplay, "wispSnatch", 0.6);
            }
            finally
            {
                manager.Effects = true;
            }
            Assert.DoesNotContain(playing, s => s.soundEffect.Name == "wispSnatch");
        });
    }

    static void SoundEffectAt(GameplayScreen gameplay, string sound, double seconds)
    {
        // The seconds go into GameTime's total time, which SoundEffectManager records as the
        // sound's start.
        gameplay.SoundEffectManager(gameplay.Get<Microsoft.Xna.Framework.Audio.SoundEffect>(sound), new GameTime(TimeSpan.FromSeconds(seconds), TimeSpan.Zero));
    }
}
