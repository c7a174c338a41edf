/*
 * Two team identifiers, Team0 and Team1, valued zero and one.
 */
namespace Game.Match
{
	public enum TeamId
	{
		Team0 = 0,
		Team1 = 1,
	}
}
