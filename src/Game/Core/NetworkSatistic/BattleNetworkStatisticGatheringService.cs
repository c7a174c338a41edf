using UnityEngine;
using ExitGames.Client.Photon;
using Game.Core.Logger;
using Game.Scripts.Matchmaking;
using Game.Scripts.Matchmaking.LogEvents;

namespace Game.Core.NetworkSatistic
{
    public class BattleNetworkStatisticGatheringService: NetworkStatisticGatheringService
    {
        /// <summary>
        /// Statistics are read from the peer of the Photon battle connection.
        /// </summary>
        protected override ExitGames.Client.Photon.PhotonPeer Peer => PhotonNetwork.networkingPeer;
    }
}
