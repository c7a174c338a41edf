/// <summary>
/// Callbacks for squad changes, kicks, the leader starting or ending matching, a match opening and
/// leadership status changes.
/// </summary>
public interface ISquadEventsListener
{
	void SquadChanged();
	
	void ReceiveKick();

	void SquadLeaderEndMatching();
	
	void SquadLeaderStartMatching();

	void MatchOpen();

	void PlayerLeadershipStatusChanged(bool status);
}
