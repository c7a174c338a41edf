/*
 * Two-way game outcome: Victory is 0 and Lose is 1, by position.
 */
namespace BattleMechs.Client.Game
{
	public enum FinishResult
	{
		Victory,
		Lose,
	}
}
