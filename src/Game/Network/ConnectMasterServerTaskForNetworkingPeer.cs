/*
 * Fits the master-server connect task to a NetworkingPeer and hands that peer to the base class
 * through Peer. On start it requires a disconnected peer, sets the app id and game version, turns
 * off the name server and connects straight to the master address. Failures to start are reported
 * through OnError.
 */
using ExitGames.Client.Photon;

namespace Game.Network
{
    public class ConnectMasterServerTaskForNetworkingPeer : ConnectMasterServerTask
    {
        private NetworkingPeer _peer;
        protected override PhotonPeer Peer { get { return _peer; } }

        public ConnectMasterServerTaskForNetworkingPeer(NetworkingPeer peer, string masterServerAddress, string appID, string gameVersion,
            System.Action successCallback, System.Action<PeerTaskFailReason> failCallback) :
            base(masterServerAddress, appID, gameVersion, successCallback, failCallback)
        {
            _peer = peer;
        }

        public override void StartOperation()
        {

            base.StartOperation();

            if (_peer.PeerState != PeerStateValue.Disconnected)
            {
                OnError(PeerTaskFailReason.Unknown);
                return;
            }

            _peer.SetApp(_appID, _gameVersion);
            // With the name server off, Connect goes straight to the given master address rather
            // than looking it up.
            _peer.IsUsingNameServer = false;

            _peer.IsInitialConnect = true;
            if (!_peer.Connect(_masterServer, ServerConnection.MasterServer))
                OnError(PeerTaskFailReason.Unknown);
        }
    }

}
