/*
 * Joins a room by id on a connected SimplePeer and can ask for a specific local actor id. The task
 * fails at once if the peer is not connected or the join cannot be sent. It completes on a
 * successful response only once the peer reports the Joined state.
 */
using ExitGames.Client.Photon;
using System.Collections.Generic;

namespace Game.Network
{
    public class JoinRoomOperation : PeerTask
    {
        private string _roomId;
        private int _actorId;
        private RoomOptions _roomOptions;

        private SimplePeer _peer;

        public JoinRoomOperation(SimplePeer peer, string roomId, int actorId, RoomOptions roomOptions, System.Action successCallback, System.Action<PeerTaskFailReason> failCallback)
            : base(successCallback, failCallback)
        {
            _peer = peer;
            _roomId = roomId;
            _actorId = actorId;
            _roomOptions = roomOptions;
        }

        public override void StartOperation()
        {
            base.StartOperation();

            if (_peer.PeerState != PeerStateValue.Connected)
            {
                OnError(PeerTaskFailReason.Unknown);
                return;
            }

            if (!_peer.OpJoinRoom(_roomId, _roomOptions, null, true, GetJoinParameters()))
                OnError(PeerTaskFailReason.Unknown);
        }

        protected override void OnOperationSuccess(OperationResponse operationResponse)
        {
            // A successful response that arrives while the peer is not yet Joined is ignored. The
            // task stays pending until a later response or a timeout.
            if (_peer.State == PeerState.Joined)
            {
                if (_peer.IsInitialConnect)
                    _peer.IsInitialConnect = false;

                base.OnOperationSuccess(operationResponse);
            }
        }

        public override string ToString()
        {
            return $"{_logTag} roomID:[{_roomId}] actorID:[{_actorId}]";
        }

        private Dictionary<byte, object> GetJoinParameters()
        {
            // A negative actor id sends no extra parameters. For example, actor id 3 sends one
            // entry that maps LocalPlayerId to 3.
            return _actorId < 0 ? null : new Dictionary<byte, object>{
                { (byte)ExitGamesParameterKeyCodes.LocalPlayerId, _actorId }
            };
        }
    }

}
