/*
 * Reasons a peer task is force-finished, passed to IPeerTask.ForceFinish: forced failure or
 * timeout.
 */
namespace Game.Network
{
	public enum ForceFinishReason
	{
		FORCE_FAIL,
		TIMEOUT
	}
}
