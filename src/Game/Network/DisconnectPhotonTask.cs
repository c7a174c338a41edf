/*
 * Brings a Photon peer to the Disconnected state as a PeerTask. It succeeds at once if the peer is
 * already disconnected, and otherwise on the first status change that finds it disconnected. The
 * constructor without callbacks passes null for both, and the base replaces them with no-ops.
 */
using ExitGames.Client.Photon;

namespace Game.Network
{
    public class DisconnectPhotonTask : PeerTask
    {
        private PhotonPeer _peer;

        public DisconnectPhotonTask(PhotonPeer peer) : base(null, null)
        {
            _peer = peer;
        }

        public DisconnectPhotonTask(PhotonPeer peer, System.Action successCallback, System.Action<PeerTaskFailReason> failCallback) : base(successCallback, failCallback)
        {
            _peer = peer;
        }

        public override void StartOperation()
        {
            base.StartOperation();

            if (_peer.PeerState == PeerStateValue.Disconnected)
            {
                OnSuccess();
                return;
            }

            // If a disconnect is already under way, the task only waits for its status change.
            if (_peer.PeerState != PeerStateValue.Disconnecting)
				_peer.Disconnect();
        }

        public override void OnStatusChanged(StatusCode statusCode)
        {
            base.OnStatusChanged(statusCode);
            if (_peer.PeerState == PeerStateValue.Disconnected)
                OnSuccess();
        }
    }
}
