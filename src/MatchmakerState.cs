/// <summary>
/// Stages of a matchmaker, from idle through joining and joined to going to a match, plus busy.
/// </summary>
public enum MatchmakerState
{
	Idle,
	Joining,
	Joined,
	GoingToMatch,
	Busy
}
