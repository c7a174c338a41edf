/*
 * Gives the base network statistics gatherer the Photon peer used during battles.
 */
using UnityEngine;
using ExitGames.Client.Photon;

namespace Game.Core.NetworkSatistic
{
    public class BattleNetworkStatisticGatheringService: NetworkStatisticGatheringService
    {
        protected override ExitGames.Client.Photon.PhotonPeer Peer => PhotonNetwork.networkingPeer;
    }
}
