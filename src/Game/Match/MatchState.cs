namespace Game.Match
{
	/// <summary>
	/// NotStarted and InProgress are live states; the remaining values describe how the match
	/// ended. The other names are the ones the match types use for the same states: every
	/// state before the start is value 0.
	/// </summary>
	public enum MatchState
	{
		NotStarted,
		InProgress,
		Victory,
		Defeat,
		Draw,
		Abort,
		ConnectionIssues,

		None = NotStarted,
		Unknown = NotStarted,
		PreStart = NotStarted,
		Setup = NotStarted,
		Prepairing = NotStarted,
		InPreparation = NotStarted,
		MatchStart = NotStarted,
		Running = InProgress,
		PLAYING = InProgress,
		Won = Victory,
		Winner = Victory,
		Lost = Defeat,
		Loser = Defeat,
		Interrupted = ConnectionIssues
	}
}
