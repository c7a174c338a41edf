/*
 * Lifecycle states of a scheduled event: not started, active and closed.
 */
namespace Game.Inbox
{
	public enum ScheduledEventStatus
	{
		NOT_STARTED,
		ACTIVE,
		CLOSED
	}
}
