/*
 * A mutable pair of allied and enemy team scores.
 */
namespace Game.Match
{
    public class TDMScore
    {
        public int Allies;
        public int Enemies;
    }
}
