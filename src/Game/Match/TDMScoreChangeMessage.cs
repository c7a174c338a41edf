/*
 * A match message that carries the TDM score object to inbox readers.
 */
namespace Game.Match
{
    public class TDMScoreChangeMessage : MatchMessage
    {
        public TDMScoreChangeMessage(TDMScore score)
        {
            Score = score;
        }

        public TDMScore Score { get; private set; }
    }
}
