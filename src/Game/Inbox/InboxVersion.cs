/*
 * Two inbox versions, V1 and V2, valued zero and one.
 */
namespace Game.Inbox
{
	public enum InboxVersion
	{
		V1,
		V2
	}
}
