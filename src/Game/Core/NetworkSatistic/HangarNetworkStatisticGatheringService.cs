/*
 * Gathers network statistics from the hangar client's Photon peer.
 */
using ExitGames.Client.Photon;

namespace Game.Core.NetworkSatistic
{
    public class HangarNetworkStatisticGatheringService : NetworkStatisticGatheringService
    {
        protected override PhotonPeer Peer
        {
            get { return ApplicationContext.HangarClient.Peer; }
        }
    }
}
