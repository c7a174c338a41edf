/*
 * Leaves the current match by sending the LeaveMatch operation with no parameters, reliably, on
 * channel 0. It succeeds only when a successful response carries that same operation code. It
 * fails at once if the peer is not connected or the send is refused, and it gives the manager a
 * shorter timeout than the default.
 */
using ExitGames.Client.Photon;

namespace Game.Network
{
    public class LeaveMatchTask : PeerTask
    {
        private NetworkingPeer _peer;

        const byte leaveRoomCode = (byte)ExitGamesOperationCodes.LeaveMatch;

        public LeaveMatchTask(NetworkingPeer peer, System.Action successCallback, System.Action<PeerTaskFailReason> failCallback) :
            base(successCallback, failCallback)
        {
            _peer = peer;
        }


        /// <summary>
        /// Overrides the 30 s default in PeerTask, so a lost reply ends the task sooner.
        /// </summary>
        public override long TimeoutTime()
        {
            // Timeouts are compared with ElapsedTime in milliseconds, so this value is 5 s.
            return 5000;
        }

        public override void StartOperation()
        {

            base.StartOperation();

            if (_peer.PeerState != PeerStateValue.Connected)
            {
                OnError (PeerTaskFailReason.Unknown);
                return;
            }

            if (!_peer.OpCustom(leaveRoomCode, null, true, (byte)0))
                OnError (PeerTaskFailReason.Unknown);
        }

        protected override void OnOperationSuccess(OperationResponse operationResponse)
        {
            // Successful responses to other operations are ignored while the task waits.
            if (operationResponse.OperationCode == leaveRoomCode)
                base.OnOperationSuccess(operationResponse);
        }
    }

}
