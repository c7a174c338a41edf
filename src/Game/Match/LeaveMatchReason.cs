/*
 * Reasons a match is left, named in lower snake case.
 */
namespace Game.Match
{
	public enum LeaveMatchReason
	{
		leave_from_connection,
		wrong_matchid,
		match_finished,
		leave_gameplayui,
		leave_from_pauseui,
		match_finish_message
	}
}
