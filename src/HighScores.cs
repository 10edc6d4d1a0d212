/*
 * Holds two parallel arrays, scores and stars, each sized by Count at construction.
 */
namespace MonsterWisp
{
    public class HighScores
    {
        public int[] highScores;
        public int[] stars;
        public int Count = 25;

        public HighScores()
        {
            highScores = new int[Count];
            stars = new int[Count];
        }

    }
}
