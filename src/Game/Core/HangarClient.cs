/*
 * Keeps one UDP Photon peer to a hangar server and runs a numbered request/response protocol over
 * it. Request gives each call a sequence number and stores it in the pending and holder tables. It
 * sends the call at once when ready, or else starts a connection, and the requests still waiting
 * are flushed after the join succeeds. OnOperationResponse matches replies by number and
 * deserializes them with the protobuf serializer, then fires the success or error callback, while
 * OnTime expires requests older than the timeout. State moves through CREATED, CONNECTING and
 * READY, and each change, Photon event or detected drop is posted to MailMessenger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Message;
using BattleMechs.Client.Socnet;
using ExitGames.Client.Photon;
using Game.Mail;
using Game.Network;
using Game.UI;
using GameUI;
using Holder = Game.Core.Holder;
using ProtoBuf;
using ProtoBuf.Meta;
using Scripts.Utils;
using ZENRIVAN.Logs;
using UnityEngine;

namespace Game.Core
{
	public class HangarClient : PeerManager, IConnectionManager
	{
		/// <summary>
		/// Milliseconds, compared against RequestInfo.ElapsedTime. That clock starts when a request
		/// is created and restarts when a queued request is finally sent.
		/// </summary>
		private const int RequestTimeout = 15000;

		private const byte RequestIdKey = 1;
		private const byte RequestNumberKey = 2;
		/// <summary>
		/// Request and response bodies share parameter key 3 in their separate directions.
		/// </summary>
		private const byte RequestDataKey = 3;
		private const byte ResponseDataKey = 3;
		private const byte SessionIdKey = 4;
		/// <summary>
		/// Every request goes out under GameServerOp. Responses that carry ServerGoneOpCode are
		/// ignored.
		/// </summary>
		private const byte GameServerOp = 200;
		private const byte ServerGoneOpCode = 249;

		/// <summary>
		/// Increased with Interlocked before use, so the first request is number 1.
		/// </summary>
		private int _requestSeqNumber;

		/// <summary>
		/// Both tables are keyed by the same request number. An entry in _requests means no reply
		/// or timeout has arrived yet. Sorting keeps the numbers ascending, and SendPendingRequests
		/// walks them by index.
		/// </summary>
		private readonly IDictionary<int, RequestInfo> _requests = new SortedDictionary<int, RequestInfo>();
		private readonly IDictionary<int, Holder> _holders = new SortedDictionary<int, Holder>();

		private Holder _autorizationHolder;

		private HangarClientState _state;

		/// <summary>
		/// Holds the pending master-server lookup. End and both reconnect paths release it so a
		/// stale lookup cannot start another connection.
		/// </summary>
		private Holder _searchBestServerHolder;

		private bool _connected;
		private IConnectionTracker _connectionTracker;

		private readonly ProtoSerializer _serializer = new ProtoSerializer();

		/// <summary>
		/// A reused list that gathers expired requests, because _requests cannot be changed while
		/// its values are being enumerated.
		/// </summary>
		private readonly List<RequestInfo> _removals = new List<RequestInfo>();
		private readonly SimplePeer _peer;

		public HangarClient() : base()
		{
			// The peer is created once and handed to the base via Init. Every later connect reuses
			// it.
			_peer = new SimplePeer(this, Player.name, ExitGames.Client.Photon.ConnectionProtocol.Udp);
			Init(_peer);
		}

		#region IConnectionManager implementation

		public Action onConnectionStateChanged { get; set; }

		public bool Connected
		{
			get
			{
				return _connected;
			}
			// The event fires only on a real change. The State setter is the only writer.
			private set
			{
				if (_connected != value)
				{
					_connected = value;

					if(onConnectionStateChanged != null)
					{
						onConnectionStateChanged();
					}
				}
			}
		}

		#endregion

		#region Lifecycle

		public override void Begin()
		{
			base.Begin();

			// A new tracker is made on each Begin. End dereferences it, so Begin must run first.
			_connectionTracker = new ConnectionTracker();
			_connectionTracker.onConnectionDropDetected += OnConnectionDropDetected;
			_connectionTracker.ConnectionManager = this;
		}

		public override void End()
		{
			base.End();

			Holder.SafeRelease(ref _searchBestServerHolder);
			_connectionTracker.ConnectionManager = null;
			_connectionTracker.onConnectionDropDetected -= OnConnectionDropDetected;
			_connectionTracker = null;
		}

		#endregion

		public RequestHolder Request<ResponseT>(string requestId, object requestObj, Action<ResponseT> onSuccess, ErrorCallback onError, bool requireSession = false)
		{
			Action<OperationResponse> onAnySuccess = null;
			// With a null onSuccess no wrapper is built, so a successful reply is simply
			// discarded.
			if (onSuccess != null)
			{
				onAnySuccess = delegate(OperationResponse opResponse)
				{
					// When the response has no data parameter, an empty array is deserialized
					// instead.
					byte[] data = opResponse.Parameters.ContainsKey(ResponseDataKey) ? (byte[]) opResponse.Parameters[ResponseDataKey] : new byte[0];
					object deserialized = Deserialize(typeof (ResponseT), data);
					onSuccess((ResponseT) deserialized);
				};
			}
			
			return Request (requestId, requestObj, onAnySuccess, onError, requireSession);
		}

		public RequestHolder Request(string requestId, object requestObj, Action onSuccess, ErrorCallback onError, bool requireSession = false)
		{
			Action<OperationResponse> onAnySuccess = null;
			if(onSuccess != null)
			{
				// Drops the response payload and only signals completion.
				onAnySuccess = delegate(OperationResponse opResponse)
				{
					onSuccess();
				};
			}
			return Request(requestId, requestObj, onAnySuccess, onError, requireSession);
		}

		public void Cancel(int requestNumber)
		{
			RequestInfo requestInfo;
			// Requests already answered, timed out or cancelled are not found and are ignored. The
			// entry is removed before its holder is released, so a second Cancel for the same
			// number finds nothing.
			if(_requests.TryGetValue(requestNumber, out requestInfo))
			{
				_requests.Remove(requestNumber);

				_holders[requestNumber].SafeRelease();
				_holders.Remove(requestNumber);
			}
		}

		public void ReconnectTo(string address, int port, Action onSuccess, Action<PeerTaskFailReason> onFail)
		{
			// Reconnects only when not READY or when the current address does not start with the
			// given one. For example, READY on "hostA:5055" with address "hostA" does nothing and
			// reports success, whatever the port.
			if (State != HangarClientState.READY || !_peer.ServerAddress.StartsWith(address))
			{
				Holder.SafeRelease(ref _searchBestServerHolder);
				Disconnect();
				ConnectToServer(address, port, onSuccess, onFail);
			}
			else if (onSuccess != null)
			{
				onSuccess();
			}
		}

		public void ReconnectToCurrent(Action onSuccess, Action<PeerTaskFailReason> onFail, bool forcedChoosing = false)
		{
			// A client that is already CREATED has nothing to tear down.
			if (State != HangarClientState.CREATED)
			{
				Holder.SafeRelease(ref _searchBestServerHolder);
				Disconnect();
			}

			// Marking the master server dirty makes the chosen server get picked again.
			if (forcedChoosing)
			{
				ApplicationContext.MasterServerManager.SetDirty();
			}

			var currentServer = ApplicationContext.MasterServerManager.CurrentServer;
			if (currentServer != null)
			{
				ConnectToServer(currentServer.address, currentServer.port, onSuccess, onFail);
			}
			else
			{
				// This branch starts a lookup that does not take onSuccess or onFail, so those
				// callbacks are not invoked here.
				ConnectToBestServer();
			}
		}

		public HangarClientState State
		{
			get {return _state;}
			private set
			{
				// Nothing runs when the value is unchanged. On a change, Connected follows READY,
				// the ping stops on CREATED, and a message carries both the new and old state.
				if(_state != value)
				{
					var prevState = _state;
					_state = value;
					Connected = _state == HangarClientState.READY;

					if(_state == HangarClientState.CREATED)
					{
						StopPingOp();
					}

					MailMessenger.AddMessageToInbox(new HangarClientStateChanged(_state, prevState));
				}
			}
		}

		private bool CanSendRequest
		{
			get
			{
				// Requires both this client's READY state and a connected Photon peer. READY alone
				// is not enough.
				return State == HangarClientState.READY && _peer.PeerState == PeerStateValue.Connected;
			}
		}

		private bool CanMakeConnect
		{
			get
			{
				// Blocks a second connection attempt while one is in progress. A request made then
				// just waits in the table.
				return State != HangarClientState.CONNECTING;
			}
		}

		private RequestHolder Request(string requestId, object requestObj, Action<OperationResponse> onSuccess, ErrorCallback onError, bool requireSession = false)
		{
			// Serializing now freezes the body, so later changes to requestObj are not sent.
			var sendData = requestObj == null ? null : Serialize(requestObj);
			var seqNum = Interlocked.Increment(ref _requestSeqNumber);
			var request = new RequestInfo(seqNum, requestId, sendData, requireSession, onSuccess, onError);

			var holder = new RequestHolder(this, request.requestNumber);

			// The request is registered before any send. A reply, a later flush or a timeout can
			// then always find it.
			_requests.Add(seqNum, request);
			_holders.Add(seqNum, holder);

			// If the request cannot be sent and a connection is already under way, it stays
			// queued. Its clock keeps running, so it can time out before the connection completes.
			if(CanSendRequest)
			{
				SendRequest(request);
			}
			else if(CanMakeConnect)
			{
				ConnectToBestServer();
			}

			return holder;
		}

		private void ConnectToBestServer()
		{
			State = HangarClientState.CONNECTING;
			// The lookup's holder is kept so that a reconnect or End can abandon it.
			_searchBestServerHolder = ApplicationContext.MasterServerManager.GetMasterServer(ConnectToServer, ConnectToServerFailed);
		}

		private void ConnectToServer(string address, int port)
		{
			ConnectToServer(address, port, null, null);
		}

		private void ConnectToServer(string address, int port, Action onConnectSuccess, Action<PeerTaskFailReason> onConnectFailed)
		{
			State = HangarClientState.CONNECTING;

			// Multicast delegates run in the order they are added. The client therefore becomes
			// READY and flushes its pending requests before the caller's callback runs.
			Action doOnConnectSuccess = ConnectToServerSuccess;
			if (onConnectSuccess != null)
			{
				doOnConnectSuccess += onConnectSuccess;
			}

			Action<PeerTaskFailReason> doOnConnectFailed = ConnectToServerFailed;
			if (onConnectFailed != null)
			{
				doOnConnectFailed += onConnectFailed;
			}

			AddOperation(new JoinHangarRoom(_peer, address, port, doOnConnectSuccess, doOnConnectFailed));
		}

		private void ConnectToServerSuccess()
		{
			State = HangarClientState.READY;
			SendPendingRequests();
		}

		private void ConnectToServerFailed()
		{
			// A failed connect forces a new server choice next time. Queued requests are kept and
			// later expire through the timeout.
			ApplicationContext.MasterServerManager.SetDirty();
			State = HangarClientState.CREATED;
		}

		private void ConnectToServerFailed(PeerTaskFailReason reason)
		{
			// A forced failure counts as a cancel, which resets the state without marking the
			// server choice dirty.
			if (reason != PeerTaskFailReason.ForceFail)
			{
				ConnectToServerFailed();
				return;
			}

			ConnectToServerCanceled();
		}

		private void ConnectToServerCanceled()
		{
			State = HangarClientState.CREATED;
		}

		private void SendRequest(RequestInfo request)
		{
			var opParams = new Dictionary<byte, object>();
			opParams[RequestIdKey] = request.requestId;
			opParams[RequestNumberKey] = request.requestNumber;

			if(request.sendData != null)
			{
				opParams[RequestDataKey] = request.sendData;
			}

			// The session id goes out whenever one is set, whatever the request's RequireSession
			// value.
			if(AbstractResource.SessionId != null)
			{
				opParams[SessionIdKey] = AbstractResource.SessionId;
			}

			// The third argument asks Photon for reliable delivery.
			_peer.OpCustom(GameServerOp, opParams, true);
			// Dropping the body frees it, and isSended stops SendPendingRequests from sending the
			// request again.
			request.sendData = null;
			request.isSended = true;
		}

		private byte[] Serialize(object obj)
		{
			byte[] result;
			using(MemoryStream stream = new MemoryStream())
			{
				_serializer.Serialize(stream, obj);
				result = stream.ToArray();
			}
			return result;
		}

		private object Deserialize(Type type, byte[] data)
		{
			object result;
			using(MemoryStream stream = new MemoryStream(data))
			{
				result = _serializer.Deserialize(stream, null, type);
			}
			return result;
		}

		private int GetDataLength(Dictionary<byte, object> opParams)
		{
			if(opParams.ContainsKey(ResponseDataKey))
			{
				return ((byte[])opParams[ResponseDataKey]).Length;
			}
			return 0;
		}

		public override void OnEvent (EventData eventData)
		{
			base.OnEvent (eventData);

			// While a peer operation such as joining is running, only the base class sees events.
			// Otherwise they are forwarded as mail.
			if(CurrentOperation != null)
			{
				return;
			}

			MailMessenger.AddMessageToInbox(new HangarPhotonEventReceived(eventData));
		}

		public override void OnOperationResponse(OperationResponse opResponse)
		{
			base.OnOperationResponse(opResponse);

			// Replies that arrive while not READY are dropped, and their requests then expire
			// through the timeout.
			if(State != HangarClientState.READY)
			{
				return;
			}

			if (opResponse == null)
			{
				return;
			}
			if (opResponse.OperationCode == ServerGoneOpCode)
			{
				return;
			}

			if(opResponse.Parameters == null 
				|| !opResponse.Parameters.ContainsKey(RequestNumberKey) 
				|| !opResponse.Parameters.ContainsKey(RequestIdKey))
			{
				return;
			}

			int requestNumber = (int)opResponse.Parameters[RequestNumberKey];
			var requestId = (string)opResponse.Parameters[RequestIdKey];
			RequestInfo request;
			// An unknown number means the request was cancelled or timed out, so a late reply has
			// nowhere to go.
			if (!_requests.TryGetValue(requestNumber, out request))
			{
				return;
			}
			_requests.Remove(requestNumber);

			Holder holder;
			if (!_holders.TryGetValue(requestNumber, out holder))
			{
				return;
			}

			// Callbacks fire only while the caller's holder is still valid. Either way, the holder
			// is released and removed below.
			if(holder.SafeCheck())
			{
				if(opResponse.ReturnCode == (short)ResponseCode.SUCCESS)
				{
					if(request.successCallback != null)
					{
						request.successCallback(opResponse);
					}
				}
				else
				{
					// The error stays UNKNOWN unless an ErrorMessage body carries a code that
					// names a ResponseError member. For example, the code "AUTHENTICATION_FAIL"
					// shows a no-connection popup offering a reload and then calls the fail
					// callback.
					ErrorMessage errorMessage = null;
					ResponseError error = ResponseError.UNKNOWN;
					if(opResponse.Parameters.ContainsKey(ResponseDataKey))
					{
						errorMessage = (ErrorMessage) Deserialize(typeof(ErrorMessage), (byte[]) opResponse[ResponseDataKey]);
						if(!string.IsNullOrEmpty(errorMessage.code))
						{
							// Codes that ResponseError does not define leave the error as UNKNOWN.
							if(Enum.IsDefined(typeof(ResponseError), errorMessage.code))
							{
								error = (ResponseError) Enum.Parse(typeof(ResponseError), errorMessage.code);
							}
						}
					}

					// Every non-success reply is reported with its request id, return code and
					// server address.
					AnalyticsUtils.PhotonServerRequestError(requestId, opResponse.ReturnCode, _peer.ServerAddress);

					if (error == ResponseError.AUTHENTICATION_FAIL)
					{
						ErrorPopup.CreateNoConnection(Player.Reload);
					}

					if(request.failCallback != null)
					{
						request.failCallback(opResponse.ReturnCode, error, errorMessage);
					}
				}
			}

			_holders[requestNumber].SafeRelease();
			_holders.Remove(requestNumber);
		}

		protected override void OnTime()
		{
			base.OnTime();

			ProcessTimeouts();
		}

		private void ProcessTimeouts()
		{
			if(_requests.Count == 0)
			{
				return;
			}

			_removals.Clear();
			foreach(RequestInfo request in _requests.Values)
			{
				if(request.ElapsedTime() > RequestTimeout)
				{
					_removals.Add(request);
				}
			}

			// Each expired request is removed and its holder released before the fail callback
			// runs. It is reported with TIME_OUT, UNKNOWN and a null message.
			for(int i = 0, count = _removals.Count; i < count; i++)
			{
				var request = _removals[i];

				_requests.Remove(request.requestNumber);

				_holders[request.requestNumber].SafeRelease();
				_holders.Remove(request.requestNumber);

				AnalyticsUtils.PhotonServerRequestError(request.requestId, (int)ResponseCode.TIME_OUT, _peer.ServerAddress);

				if(request.failCallback != null)
				{
					request.failCallback ((int) ResponseCode.TIME_OUT, ResponseError.UNKNOWN, null);
				}
			}
		}

		private void SendPendingRequests()
		{
			if(_requests.Count == 0)
			{
				return;
			}

			// Walking backwards over the sorted table sends the newest queued request first. The
			// clock is reset so the timeout counts from the real send.
			for(int i = _requests.Count - 1; i >= 0; i--)
			{
				var request = _requests.Values.ElementAt(i);
				if(!request.isSended)
				{
					request.ResetWatch();
					SendRequest(request);
				}
			}
		}

		public override void Disconnect ()
		{
			base.Disconnect ();

			// Setting CREATED stops the ping and posts a state change. Pending requests stay
			// queued.
			State = HangarClientState.CREATED;
		}

		private void OnConnectionDropDetected()
		{
			// A detected drop disconnects first and then announces the loss, so listeners already
			// see the CREATED state.
			Disconnect();

			MailMessenger.AddMessageToInbox(new HangarClientConnectionLost());
		}

	}

	/// <summary>
	/// The caller's handle for one request. Releasing it cancels the request in the client.
	/// </summary>
	public class RequestHolder : Holder
	{
		private HangarClient _client;
		private readonly int _requestNumber;

		public RequestHolder(HangarClient client, int requestNumber)
		{
			_client = client;
			_requestNumber = requestNumber;
		}
			
		override public void Release()
		{
			// Clearing _client means only the first Release cancels. Any later call just reaches
			// the base Release.
			if(_client != null)
			{
				_client.Cancel(_requestNumber);
				_client = null;
			}
			base.Release();
		}
	}

	/// <summary>
	/// READY is the only state in which requests are sent. CREATED is idle or disconnected, and
	/// CONNECTING waits for a join.
	/// </summary>
	public enum HangarClientState
	{
		CREATED,
		CONNECTING,
		READY
	}

}
