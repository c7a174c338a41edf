/*
 * A singleplayer match that reports its type as SingleKingOfTheHill.
 */
namespace Game.Match
{
    public class SingleKingOfTheHill : SingleplayerMatch
    {
        public override MatchType matchType
        {
            get { return MatchType.SingleKingOfTheHill; }
        }
    }
}
