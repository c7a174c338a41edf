/*
 * Matchmaking kinds: Regular, the default in the match loader calls, or Duel.
 */
namespace Game.Match
{
    public enum MatchMakingType
    {
		Regular,
		Duel
    }
}
