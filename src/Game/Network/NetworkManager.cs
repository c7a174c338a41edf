using System;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Game.Network
{
	/// <summary>
	/// The battle connection of the app (one for the run, kept across scenes): joins a match's
	/// room on a game server through PUN's peer, one join at a time, and tells the caller how it
	/// ended. Also the client's version and store as the servers see them.
	/// </summary>
	public class NetworkManager : MonoBehaviour, IPhotonPeerListener
	{
		public enum Result
		{
			Success,
			Fail,
			JoinTimeout,
			Busy,
			Banned,
			Canceled
		}

		public enum State
		{
			Default,
			RoomJoining,
			RoomCreating,
			InRoom
		}

		private PeerTask _operation;
		private Action<Result, OperationResponse> _onFinished;
		private OperationResponse _response;

		public static NetworkManager instance { get; private set; }

		/// <summary>The client's version as the servers see it.</summary>
		public string gameVersion;

		/// <summary>The store the client was built for.</summary>
		public string platform;

		public State state { get; private set; }

		public void Init()
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			if (string.IsNullOrEmpty(gameVersion))
			{
				gameVersion = Application.version;
			}
			state = State.Default;
			PhotonNetwork.networkingPeer.OperationListener = this;
		}

		// The peer's answers go to the join under way; its last answer is handed to the caller.
		public void DebugReturn(DebugLevel level, string message)
		{
		}

		public void OnOperationResponse(OperationResponse operationResponse)
		{
			if (_operation == null)
				return;
			_response = operationResponse;
			_operation.OnOperationResponse(operationResponse);
		}

		public void OnStatusChanged(StatusCode statusCode)
		{
			if (_operation != null)
				_operation.OnStatusChanged(statusCode);
		}

		public void OnEvent(EventData eventData)
		{
			if (_operation != null)
				_operation.OnEvent(eventData);
		}

		/// <summary>Stops delivering battle messages while a match's scene loads.</summary>
		public static void PrepareMessageQueueForMatch()
		{
			DisableMessageQueue();
		}

		public static void DisableMessageQueue()
		{
			PhotonNetwork.isMessageQueueRunning = false;
		}

		public static void EnableMessageQueue()
		{
			PhotonNetwork.isMessageQueueRunning = true;
		}

		/// <summary>Joins the room on the game server at the address (creating it when the server has none).</summary>
		public void JoinOrCreateRoom(string serverAddress, string roomId, int playerTtl, bool clearCacheOnDisconnect,
			Hashtable roomProperties, string[] lobbyProperties, int actorNr, Action<Result, OperationResponse> onFinished)
		{
			Join(State.RoomCreating, serverAddress, roomId, actorNr, clearCacheOnDisconnect, onFinished);
		}

		/// <summary>Joins the match's room on the game server at the address.</summary>
		public void JoinRoomOnGameServer(string serverAddress, string roomId, int actorNr, Action<Result, OperationResponse> onFinished)
		{
			Join(State.RoomJoining, serverAddress, roomId, actorNr, true, onFinished);
		}

		/// <summary>Stops the join under way; its caller hears Canceled.</summary>
		public void Cancel()
		{
			if (_operation == null)
			{
				return;
			}
			var operation = _operation;
			_operation = null;
			operation.ForceFinish(ForceFinishReason.FORCE_FAIL);
			Finish(Result.Canceled);
		}

		public void LeaveRoom()
		{
			Cancel();
			if (PhotonNetwork.networkingPeer.PeerState != PeerStateValue.Disconnected)
			{
				PhotonNetwork.Disconnect();
			}
			state = State.Default;
		}

		private void Join(State joinState, string serverAddress, string roomId, int actorNr, bool clearCacheOnDisconnect,
			Action<Result, OperationResponse> onFinished)
		{
			Cancel();
			_onFinished = onFinished;
			state = joinState;
			// The join hears its answers through the message queue, which the match stopped while
			// its scene loaded.
			EnableMessageQueue();
			PeerTask operation = null;
			operation = new JoinRoomOnGameServerOperation(PhotonNetwork.networkingPeer, serverAddress, roomId, actorNr, clearCacheOnDisconnect,
				delegate
				{
					if (_operation != operation)
					{
						return;
					}
					_operation = null;
					state = State.InRoom;
					Finish(Result.Success);
				},
				delegate(PeerTaskFailReason reason)
				{
					if (_operation != operation)
					{
						return;
					}
					_operation = null;
					state = State.Default;
					Finish(ToResult(reason));
				});
			_operation = operation;
			operation.StartOperation();
		}

		private void Update()
		{
			// A join that outlives its time limit ends as a timeout.
			var operation = _operation;
			if (operation != null && operation.ElapsedTime() > operation.TimeoutTime())
			{
				operation.ForceFinish(ForceFinishReason.TIMEOUT);
			}
		}

		private void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}

		private void Finish(Result result)
		{
			var onFinished = _onFinished;
			var response = _response;
			_onFinished = null;
			_response = null;
			if (onFinished != null)
			{
				onFinished(result, response);
			}
		}

		private static Result ToResult(PeerTaskFailReason reason)
		{
			switch (reason)
			{
				case PeerTaskFailReason.Busy:
					return Result.Busy;
				case PeerTaskFailReason.Banned:
					return Result.Banned;
				case PeerTaskFailReason.Timeout:
					return Result.JoinTimeout;
				default:
					return Result.Fail;
			}
		}
	}
}
