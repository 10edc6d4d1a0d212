/*
 * Entry point: runs the game, disposing it once Run returns.
 */
namespace MonsterWisp
{
    static class Program
    {
        static void Main()
        {
            using (MonsterWispGame game = new MonsterWispGame())
                game.Run();
        }
    }
}
