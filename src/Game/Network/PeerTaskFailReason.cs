/*
 * Why a peer task failed: busy, banned, unknown, forced, or timed out.
 */
using ExitGames.Client.Photon;

namespace Game.Network
{
	public enum PeerTaskFailReason
	{
		Busy,
		Banned,
		Unknown,
		ForceFail,
		Timeout,
	}
}
