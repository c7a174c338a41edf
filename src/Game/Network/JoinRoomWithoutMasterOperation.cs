/*
 * Joins a room by id on a NetworkingPeer, using visible, open room options built from the
 * constructor arguments, and can ask for a local actor id. Unlike JoinRoomOperation, it does not
 * check the peer state before sending, and it passes false as the fourth OpJoinRoom argument. It
 * completes only on a successful response once the peer is Joined.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Object = UnityEngine.Object;

namespace Game.Network
{
    public class JoinRoomWithoutMasterOperation : PeerTask
    {
        private string _roomId;
        private int _actorId;
        private NetworkingPeer _peer;
        private RoomOptions _roomOptions;

        public JoinRoomWithoutMasterOperation(NetworkingPeer peer, string roomId, int actorId, bool clearCacheOnDisconnect, System.Action successCallback, System.Action<PeerTaskFailReason> failCallback)
            : base(successCallback, failCallback)
        {
            _roomId = roomId;
            _actorId = actorId;
            _peer = peer;
            _roomOptions = new RoomOptions();
            _roomOptions.cleanupCacheOnLeave = clearCacheOnDisconnect;
            _roomOptions.isVisible = true;
            _roomOptions.isOpen = true;

            // This is set on the peer when the task is built, not when it starts, so creating the
            // task changes the peer even if the task never runs.
            peer.mRoomToGetInto = new Room(roomId, _roomOptions);
        }

        public override void StartOperation()
        {
            base.StartOperation();

            if (!_peer.OpJoinRoom(_roomId, _roomOptions, null, false, GetJoinParameters()))
                OnError(PeerTaskFailReason.Unknown);
        }

        protected override void OnOperationSuccess(OperationResponse operationResponse)
        {
            // Successful responses that arrive before the peer is Joined are ignored and the task
            // stays pending.
            if (_peer.State == PeerState.Joined)
            {
                if (_peer.IsInitialConnect)
                    _peer.IsInitialConnect = false;

                OnSuccess();
            }
        }

        public override string ToString()
        {
            return $"{_logTag} roomID:[{_roomId}] actorID:[{_actorId}]";
        }

        private Dictionary<byte, object> GetJoinParameters()
        {
            // A negative actor id gives null parameters; any other id is sent under LocalPlayerId.
            return _actorId < 0 ? null : new Dictionary<byte, object>{
                { (byte)ExitGamesParameterKeyCodes.LocalPlayerId, _actorId }
            };
        }

    }
}
