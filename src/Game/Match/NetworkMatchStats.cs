/*
 * Holds average, maximum and minimum ping for a match and formats them as one labelled line.
 */
namespace Game.Match
{
    public struct NetworkMatchStats
    {
        public double AveragePing;
        public long MaxPing;
        public long MinPing;

        public override string ToString()
        {
            return string.Format("[NetworkMatchStats] AveragePing[{0}] MaxPing[{1}] MinPing[{2}] ", AveragePing, MaxPing, MinPing );
        }
    }
}
