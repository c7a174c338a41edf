// Stand-in for Photon PUN's peers: LoadbalancingPeer (connect, authenticate, join a room),
// NetworkingPeer (PUN's battle connection, whose room is made in this process) and SimplePeer (the
// game's hangar peer, which reaches the game server stand-in on a loopback address).
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class LoadbalancingPeer : PhotonPeer
{
	public LoadbalancingPeer(IPhotonPeerListener listener, ConnectionProtocol protocolType)
		: base(listener, protocolType)
	{
		State = global::PeerState.PeerCreated;
	}

	public string AppId { get; private set; }

	public string AppVersion { get; private set; }

	public bool IsUsingNameServer { get; set; }

	public bool IsInitialConnect { get; set; }

	public global::PeerState State { get; protected set; }

	public Room CurrentRoom { get; protected set; }

	public void SetApp(string appId, string gameVersion)
	{
		AppId = appId;
		AppVersion = gameVersion;
	}

	/// <summary>Connects to a master or game server; type is a ServerConnection value.</summary>
	public virtual bool Connect(string serverAddress, Enum type)
	{
		if (!base.Connect(serverAddress, AppId))
			return false;
		State = global::PeerState.ConnectingToMasterserver;
		return true;
	}

	/// <summary>On connect the client authenticates; the server accepts every client.</summary>
	protected override void OnConnected()
	{
		State = global::PeerState.Authenticating;
		Deliver(() =>
		{
			State = global::PeerState.ConnectedToMaster;
			Listener.OnOperationResponse(new OperationResponse
			{
				OperationCode = OperationCode.Authenticate,
				ReturnCode = (short)ErrorCode.Ok,
				Parameters = new Dictionary<byte, object>()
			});
		});
	}

	protected override void OnDisconnected()
	{
		State = global::PeerState.Disconnected;
		CurrentRoom = null;
	}

	/// <summary>Joins (or creates) the named room; the joined room holds only this client.</summary>
	public virtual bool OpJoinRoom(string roomName, RoomOptions roomOptions, object lobby, bool createIfNotExists, Dictionary<byte, object> playerProperties)
	{
		if (PeerState != PeerStateValue.Connected)
			return false;

		State = global::PeerState.Joining;
		Deliver(() =>
		{
			State = global::PeerState.Joined;
			CurrentRoom = new Room(roomName, roomOptions) { playerCount = 1 };
			Listener.OnOperationResponse(new OperationResponse
			{
				OperationCode = createIfNotExists ? OperationCode.CreateGame : OperationCode.JoinGame,
				ReturnCode = (short)ErrorCode.Ok,
				Parameters = new Dictionary<byte, object>()
			});
		});
		return true;
	}
}

/// <summary>The game's hangar connection: a plain load-balancing peer.</summary>
public class SimplePeer : LoadbalancingPeer
{
	public SimplePeer(IPhotonPeerListener listener, string playername, ConnectionProtocol connectionProtocol)
		: base(listener, connectionProtocol)
	{
		PlayerName = playername;
	}

	public string PlayerName { get; set; }
}

/// <summary>
/// PUN's battle connection. Battles with other players are not played here: the peer reaches the
/// game server stand-in (a loopback address; any other is unreachable), and the room it joins is
/// made in this process, as PUN's offline mode does: the local player is its only actor and its
/// master client, and RPCs run on the local views (the game server's answers to a ping, a pong,
/// and to a spawn request, its spawn point, come back at the next Service); a disconnect raises
/// PUN's left-room and disconnect messages.
/// The game server's answer to the join (the player's game info, under parameter 1) is its reply
/// to the route "room/join"; the room's properties are those a test sets (TestSetRoomProperties). Answers reach the battle's connection (the listener the app sets)
/// from Service, which PhotonHandler calls every frame while the message queue runs.
/// </summary>
public class NetworkingPeer : LoadbalancingPeer
{
	/// <summary>The local player's actor number in a room made here.</summary>
	public const int LocalActorNr = 1;

	private const string JoinRoute = "room/join";

	private Room _joining;

	// The properties the game server gives the rooms joined from now on: none unless a test's
	// own call sets them.
	private static Hashtable _serverRoomProperties = new Hashtable();

	public static void TestSetRoomProperties(Hashtable properties)
	{
		_serverRoomProperties = properties;
	}

	public string mGameserver;
	public Room mRoomToGetInto;
	public Dictionary<int, PhotonPlayer> mActors = new Dictionary<int, PhotonPlayer>();
	public PhotonPlayer mLocalActor;

	public NetworkingPeer(IPhotonPeerListener listener, string playername, ConnectionProtocol connectionProtocol)
		: base(listener, connectionProtocol)
	{
		mLocalActor = new PhotonPlayer(true, -1, playername);
	}

	/// <summary>The battle connection that hears the answers of this peer's operations.</summary>
	public IPhotonPeerListener OperationListener
	{
		get { return Listener; }
		set { Listener = value; }
	}

	public Room mCurrentGame
	{
		get { return CurrentRoom; }
	}

	public override bool Connect(string serverAddress, Enum type)
	{
		if (!base.Connect(serverAddress, type))
			return false;
		mGameserver = serverAddress;
		PhotonHandler.Run();
		return true;
	}

	public override bool OpJoinRoom(string roomName, RoomOptions roomOptions, object lobby, bool createIfNotExists, Dictionary<byte, object> playerProperties)
	{
		if (PeerState != PeerStateValue.Connected)
			return false;
		_joining = new Room(roomName, roomOptions);
		State = global::PeerState.Joining;
		return OpCustom(createIfNotExists ? OperationCode.CreateGame : OperationCode.JoinGame,
			new Dictionary<byte, object> { { RouteKey, JoinRoute } }, true);
	}

	protected override void Respond(OperationResponse response)
	{
		if (_joining != null && (response.OperationCode == OperationCode.JoinGame || response.OperationCode == OperationCode.CreateGame))
		{
			var room = _joining;
			_joining = null;
			object info;
			response.Parameters.Remove(RouteKey);
			if (response.Parameters.TryGetValue(DataKey, out info))
			{
				response.Parameters.Remove(DataKey);
				response.Parameters[1] = info;
			}
			if (response.ReturnCode == ErrorCode.Ok)
			{
				room.playerCount = 1;
				foreach (var property in _serverRoomProperties)
					room.customProperties[property.Key] = property.Value;
				CurrentRoom = room;
				mLocalActor.ID = LocalActorNr;
				mActors.Clear();
				mActors[LocalActorNr] = mLocalActor;
				State = global::PeerState.Joined;
			}
			else
			{
				State = global::PeerState.ConnectedToMaster;
			}
		}
		base.Respond(response);
	}

	/// <summary>
	/// Once the connection has ended, PUN tells the app's behaviours: the room is left (when one
	/// was joined), then the connection is gone.
	/// </summary>
	protected override void OnDisconnected()
	{
		bool inRoom = CurrentRoom != null;
		base.OnDisconnected();
		_joining = null;
		mActors.Clear();
		mLocalActor.ID = -1;
		if (inRoom)
			SendMonoMessage("OnLeftRoom");
		SendMonoMessage("OnDisconnectedFromPhoton");
	}

	/// <summary>Calls the method of a PUN message on every behaviour of the active objects that has it.</summary>
	private static void SendMonoMessage(string message)
	{
		foreach (var go in UnityEngine.Object.FindObjectsOfType<UnityEngine.GameObject>())
			go.SendMessage(message, UnityEngine.SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// What the game server sends back to an RPC of the room's views, reaching the view at the next
	/// Service(): it answers "Ping" with "Pong" (the same request id) to the sender, and a spawn
	/// request with the spawn point set it names and the first point the client lists, else the
	/// set's first.
	/// </summary>
	internal void AnswerRpc(PhotonView view, string methodName, object[] parameters)
	{
		string answer = null;
		object[] args = parameters;
		if (methodName == "Ping")
			answer = "Pong";
		else if (methodName == "SpawnPointRequestV2")
		{
			answer = "SpawnPointResponseV2";
			var listed = parameters[1] as byte[];
			args = new object[] { parameters[0], listed != null && listed.Length > 0 ? listed[0] : 0 };
		}
		if (answer != null)
			Deliver(() =>
			{
				if (view != null)
					view.RPC(answer, mLocalActor, args);
			});
	}

	/// <summary>Removes the network-instantiated objects; the views here are the app's own.</summary>
	public void DestroyAll(bool localOnly)
	{
	}
}
