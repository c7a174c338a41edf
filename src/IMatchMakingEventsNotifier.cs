/*
 * Turns matchmaking notifications on for a given IServerMatchmaker, turns them off, and reports
 * whether they are active.
 */
using GameUI;

public interface IMatchMakingEventsNotifier
{
	bool NotificationsActive { get; }
	
	void StartListeningNotifications(IServerMatchmaker hangarBasedMM);
	
	void EndListeningNotification();
}
