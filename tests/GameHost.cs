using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using MonsterWisp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One MonsterWispGame for the whole run, created and driven on one thread of its own, since
/// MonoGame binds graphics to the first thread that touches it. Tests hand their work to it.
/// </summary>
static class GameHost
{
    static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
    static MonsterWispGame game;

    static GameHost()
    {
        Thread thread = new Thread(() =>
        {
            foreach (Action action in work.GetConsumingEnumerable())
                action();
        });
        thread.IsBackground = true;
        thread.Start();
    }

    public static void Run(Action<MonsterWispGame> test)
    {
        ExceptionDispatchInfo failure = null;
        using (ManualResetEventSlim done = new ManualResetEventSlim())
        {
            work.Add(() =>
            {
                try
                {
                    Guide.ShowSignIn(1, false);
                    if (game == null)
                    {
                        game = new MonsterWispGame();
                        game.RunOneFrame();
                    }
                    test(game);
                }
                catch (Exception e)
                {
                    failure = ExceptionDispatchInfo.Capture(e);
                }
                finally
                {
                    Keys(game);
                    done.Set();
                }
            });
            done.Wait();
        }
        failure?.Throw();
    }

    public static ScreenManager Manager(this Game game)
    {
        return game.Components.OfType<ScreenManager>().Single();
    }

    /// <summary>
    /// Empties the screen stack and adds the given screens.
    /// </summary>
    public static ScreenManager Start(this Game game, PlayerIndex? player, params GameScreen[] screens)
    {
        ScreenManager manager = game.Manager();
        foreach (GameScreen screen in manager.GetScreens())
            manager.RemoveScreen(screen);
        foreach (GameScreen screen in screens)
            manager.AddScreen(screen, player);
        return manager;
    }

    public static GameScreen Top(this Game game)
    {
        return game.Manager().GetScreens().Last();
    }

    public static void Frames(this Game game, int count)
    {
        for (int i = 0; i < count; i++)
            game.RunOneFrame();
    }

    /// <summary>
    /// Starts a level as the player sees it, with the goals (and level 1's first tip) dismissed.
    /// </summary>
    public static GameplayScreen Play(this Game game, int level)
    {
        GameplayScreen gameplay = new GameplayScreen(level);
        game.Start(PlayerIndex.One, gameplay);
        game.Frames(1);
        while (game.Top() != gameplay)
            game.Press(Microsoft.Xna.Framework.Input.Keys.Space);
        return gameplay;
    }

    /// <summary>
    /// Runs frames until the condition holds, at most the given number.
    /// </summary>
    public static bool FramesUntil(this Game game, Func<bool> condition, int most)
    {
        for (int i = 0; i < most && !condition(); i++)
            game.RunOneFrame();
        return condition();
    }

    /// <summary>
    /// Puts a creature somewhere else at once, with its circles.
    /// </summary>
    public static void MoveTo(this CircleObject creature, float x, float y)
    {
        creature.Position = new Vector2(x, y);
        creature.Boundary.Center = creature.Position;
        creature.Boundary2.Center = creature.Position;
    }

    public static T Get<T>(this object target, string field)
    {
        return (T)FieldOf(target, field).GetValue(target);
    }

    public static void Set(this object target, string field, object value)
    {
        FieldOf(target, field).SetValue(target, value);
    }

    static FieldInfo FieldOf(object target, string field)
    {
        for (Type type = target.GetType(); ; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (info != null)
                return info;
        }
    }

    /// <summary>
    /// Holds the keys down, as the window's keyboard reports them, until the next call.
    /// </summary>
    public static void Keys(this Game game, params Keys[] keys)
    {
        typeof(Keyboard).GetMethod("SetKeys", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { keys.ToList() });
    }

    /// <summary>
    /// One frame with the keys down, then one with them up.
    /// </summary>
    public static void Press(this Game game, params Keys[] keys)
    {
        game.Keys(keys);
        game.RunOneFrame();
        game.Keys();
        game.RunOneFrame();
    }
}
