/*
 * A singleplayer match that reports its type as SingleTDM.
 */
namespace Game.Match
{
    public class SingleTdmMatch : SingleplayerMatch
    {
        public override MatchType matchType
        {
            get { return MatchType.SingleTDM; }
        }
    }
}
