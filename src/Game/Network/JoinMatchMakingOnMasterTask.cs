/*
 * Sends the matchmaking join as a reliable custom operation with the given properties, but only
 * once the peer is connected; if it is not connected, the task fails at once. Success or failure
 * then comes from the base PeerTask response handling, where return code 0 means success.
 */
using ExitGames.Client.Photon;
using System.Collections.Generic;

namespace Game.Network
{
    public class JoinMatchMakingOnMasterTask : PeerTask
    {

        private Dictionary<byte, object> properties;
        private PhotonPeer peer;

        public JoinMatchMakingOnMasterTask(PhotonPeer peer, Dictionary<byte, object> properties, System.Action successCallback, System.Action<PeerTaskFailReason> failCallback)
            : base(successCallback, failCallback)
        {
            this.properties = properties;
            this.peer = peer;
        }

        public override void StartOperation()
        {

            if (peer.PeerState != PeerStateValue.Connected)
            {
                OnError(PeerTaskFailReason.Unknown);
                return;
            }

            peer.OpCustom((byte)ExitGamesOperationCodes.JoinGame, properties, true);
        }

    }

}
