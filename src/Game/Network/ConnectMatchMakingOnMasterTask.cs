/*
 * Chains up to three sub-tasks into one: disconnect the peer if it is not already disconnected,
 * connect to the master server, then send the matchmaking join. Each sub-task's success callback
 * starts the next one. Every sub-task reports failure through this task's OnError, so the first
 * failure ends the whole chain. Responses and status changes go only to the sub-task in
 * currentOperation, so that field must be switched before each sub-task starts.
 */
using ExitGames.Client.Photon;
using System.Collections.Generic;

namespace Game.Network
{
    public class ConnectMatchMakingOnMasterTask : PeerTask
    {
        private IPeerTask connectMaster;
        private IPeerTask disconnectPhoton;
        private IPeerTask joinMM;
        private IPeerTask currentOperation;
        private NetworkingPeer peer;

        public ConnectMatchMakingOnMasterTask(NetworkingPeer peer, string gameServerAddress, Dictionary<byte, object> properties,
            System.Action successCallback, System.Action<PeerTaskFailReason> failCallback)
            : base(successCallback, failCallback)
        {
            this.peer = peer;

            // The game server address is passed as the master address. On success this sub-task
            // moves the chain on to the matchmaking join.
            connectMaster = new ConnectMasterServerTaskForNetworkingPeer(peer, gameServerAddress, string.Empty, NetworkManager.instance.gameVersion, OnConnectMasterSuccess, OnError);
            joinMM = new JoinMatchMakingOnMasterTask(peer, properties, OnJoinedMMSuccess, OnError);
        }

        public override void StartOperation()
        {
            base.StartOperation();
            if (peer.PeerState != PeerStateValue.Disconnected)
            {
                // Created only when the peer is not already disconnected. Its success moves the
                // chain on to the master connect.
                disconnectPhoton = new DisconnectPhotonTask(peer, OnDisconnectSuccess, OnError);
                currentOperation = disconnectPhoton;
            }
            else
            {
                currentOperation = connectMaster;
            }
            currentOperation.StartOperation();
        }

        void OnDisconnectSuccess()
        {
            currentOperation = connectMaster;
            currentOperation.StartOperation();
        }

        void OnConnectMasterSuccess()
        {
            currentOperation = joinMM;
            currentOperation.StartOperation();
        }

        void OnJoinedMMSuccess()
        {
            OnSuccess();
        }

        public override void OnOperationResponse(OperationResponse operationResponse)
        {
            currentOperation.OnOperationResponse(operationResponse);
        }

        public override void OnStatusChanged(StatusCode statusCode)
        {
            currentOperation.OnStatusChanged(statusCode);
        }

        /// <summary>
        /// For example, while the master connect runs, the tag is the outer tag, a colon, then that
        /// sub-task's tag.
        /// </summary>
        public override string LogTag { get { return currentOperation != null ? string.Format("{0}:{1}", base.LogTag, currentOperation.LogTag) : base.LogTag; } }
    }
}
