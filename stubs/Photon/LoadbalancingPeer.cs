// Stand-in for Photon PUN's peers: LoadbalancingPeer (connect, authenticate, join a room),
// NetworkingPeer (PUN's battle connection, which stays offline here) and SimplePeer (the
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
/// PUN's battle connection. Battles with other players are not played here: it never connects,
/// so PhotonNetwork stays offline and bot matches run without it.
/// </summary>
public class NetworkingPeer : LoadbalancingPeer
{
	public string mGameserver;
	public Room mRoomToGetInto;
	public Dictionary<int, PhotonPlayer> mActors = new Dictionary<int, PhotonPlayer>();
	public PhotonPlayer mLocalActor;

	public NetworkingPeer(IPhotonPeerListener listener, string playername, ConnectionProtocol connectionProtocol)
		: base(listener, connectionProtocol)
	{
		mLocalActor = new PhotonPlayer(true, -1, playername);
	}

	public Room mCurrentGame
	{
		get { return CurrentRoom; }
	}

	public override bool Connect(string serverAddress, Enum type)
	{
		return false;
	}

	public override bool OpJoinRoom(string roomName, RoomOptions roomOptions, object lobby, bool createIfNotExists, Dictionary<byte, object> playerProperties)
	{
		return false;
	}

	/// <summary>Removes the network-instantiated objects; offline there are none.</summary>
	public void DestroyAll(bool localOnly)
	{
	}
}
