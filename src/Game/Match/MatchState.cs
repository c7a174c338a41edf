namespace Game.Match
{
	/// <summary>
	/// NotStarted and InProgress are live states; the remaining values describe how the match
	/// ended.
	/// </summary>
	public enum MatchState
	{
		NotStarted,
		InProgress,
		Victory,
		Defeat,
		Draw,
		Abort,
		ConnectionIssues
	}
}
