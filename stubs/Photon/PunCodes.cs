// Stand-in for Photon PUN and the Photon server SDK: the operation, parameter and error codes and
// the client states that src/ names (src/EnumTypes.cs, src/LobbyTypes.cs and src/Photon.cs hold
// the project's own copies of the rest).

/// <summary>Operation codes of the load-balancing API.</summary>
public class OperationCode
{
	public const byte Authenticate = 230;
	public const byte CreateGame = 227;
	public const byte JoinGame = 226;
	public const byte Leave = 254;
}

/// <summary>Operation codes of the server SDK, as the game's peers send them.</summary>
public enum ExitGamesOperationCodes : byte
{
	Authenticate = 230,
	JoinGame = 226,
	LeaveMatch = 254,
	Ping = 240
}

/// <summary>Parameter keys of the server SDK.</summary>
public enum ExitGamesParameterKeyCodes : byte
{
	LocalPlayerId = 254
}

public class ErrorCode
{
	public const int Ok = 0;
	public const int GameDoesNotExist = 32758;
}

/// <summary>Where a PUN client is in its connect, authenticate and join sequence.</summary>
public enum PeerState
{
	Uninitialized,
	PeerCreated,
	Queued,
	Authenticated,
	JoinedLobby,
	DisconnectingFromMasterserver,
	ConnectingToGameserver,
	ConnectedToGameserver,
	Joining,
	Joined,
	Leaving,
	DisconnectingFromGameserver,
	ConnectingToMasterserver,
	QueuedComingFromGameserver,
	Disconnecting,
	Disconnected,
	ConnectedToMaster,
	ConnectingToNameServer,
	ConnectedToNameServer,
	DisconnectingFromNameServer,
	Authenticating
}

/// <summary>PUN's coarse connection state.</summary>
public enum ConnectionState
{
	Disconnected,
	Connecting,
	Connected,
	Disconnecting,
	InitializingApplication
}
