/*
 * Connects a Photon peer to a game server as a queued PeerTask. StartOperation checks that the
 * peer is idle and starts the connect, and the task then finishes from the responses and status
 * changes its owner passes on. It fails at once if the peer is not fully disconnected or Connect
 * refuses, and fails later if a status change leaves the peer disconnected. It succeeds only on a
 * successful Authenticate response.
 */
using ExitGames.Client.Photon;

namespace Game.Network
{
    public class ConnectGameServerOperation : PeerTask
    {
        private string _gameServer;

        private NetworkingPeer _peer;

        public ConnectGameServerOperation(NetworkingPeer peer,
            string gameServerAddress,
            System.Action successCallback, System.Action<PeerTaskFailReason> failCallback)
            : base(successCallback, failCallback)
        {
            _gameServer = gameServerAddress;
            _peer = peer;
        }

        public override void StartOperation()
        {
            base.StartOperation();

            // A peer that is still connecting or is already connected counts as a failure; the
            // task does not wait for it.
            if (_peer.PeerState != PeerStateValue.Disconnected)
            {
                OnError(PeerTaskFailReason.Unknown);
                return;
            }

            _peer.IsInitialConnect = true;
            if (!_peer.Connect(_gameServer, ServerConnection.GameServer))
                OnError(PeerTaskFailReason.Unknown);
        }

        public override void OnStatusChanged(StatusCode statusCode)
        {
            base.OnStatusChanged(statusCode);

            // Any status change that ends in Disconnected, such as a refused or dropped
            // connection, fails the task.
            if (_peer.PeerState == PeerStateValue.Disconnected)
                OnError(PeerTaskFailReason.Unknown);
        }

        protected override void OnOperationSuccess(OperationResponse operationResponse)
        {
            // Other successful responses that arrive before authentication are ignored, so the
            // task stays pending.
            if (operationResponse.OperationCode == (byte)ExitGamesOperationCodes.Authenticate)
            {
                if (_peer.IsInitialConnect)
                    _peer.IsInitialConnect = false;

                base.OnOperationSuccess(operationResponse);
            }
        }

        public override string ToString()
        {
            return $"{_logTag} gameServer:[{_gameServer}]";
        }
    }
}
