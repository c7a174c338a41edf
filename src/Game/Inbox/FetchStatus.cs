/*
 * Result of a fetch: success or failure.
 */
namespace Game.Inbox
{
	public enum FetchStatus
	{
		Success,
		Failure
	}
}
