// Stand-in for Photon PUN's PhotonNetwork. Battles with other players are not played here: the
// battle peer's room is made in this process, as PUN's offline mode does (the local player is
// the only actor and the master client); outside it PhotonNetwork tells the code it is not
// connected. It keeps the local player, its properties and the view ids.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public static class PhotonNetwork
{
	public const int MAX_VIEW_IDS = 1000;

	private static int _lastUsedViewSubId;

	static PhotonNetwork()
	{
		networkingPeer = new NetworkingPeer(new NoListener(), string.Empty, ConnectionProtocol.Udp);
		PhotonServerSettings = new ServerSettings();
		isMessageQueueRunning = true;
	}

	public static NetworkingPeer networkingPeer { get; private set; }

	public static ServerSettings PhotonServerSettings { get; private set; }

	public static bool offlineMode { get; set; }

	public static bool isMessageQueueRunning { get; set; }

	public static bool connected
	{
		get { return offlineMode || networkingPeer.PeerState == PeerStateValue.Connected; }
	}

	public static ConnectionState connectionState
	{
		get
		{
			if (offlineMode)
				return ConnectionState.Connected;
			switch (networkingPeer.PeerState)
			{
				case PeerStateValue.Connecting:
					return ConnectionState.Connecting;
				case PeerStateValue.Connected:
					return ConnectionState.Connected;
				case PeerStateValue.Disconnecting:
					return ConnectionState.Disconnecting;
				case PeerStateValue.InitializingApplication:
					return ConnectionState.InitializingApplication;
				default:
					return ConnectionState.Disconnected;
			}
		}
	}

	public static PeerState connectionStateDetailed
	{
		get { return offlineMode ? PeerState.Joined : networkingPeer.State; }
	}

	public static string ServerAddress
	{
		get { return networkingPeer.ServerAddress ?? "<not connected>"; }
	}

	public static PhotonPlayer player
	{
		get { return networkingPeer.mLocalActor; }
	}

	public static string playerName
	{
		get { return player.name; }
		set { player.name = value; }
	}

	public static PhotonPlayer[] playerList
	{
		get { return new List<PhotonPlayer>(networkingPeer.mActors.Values).ToArray(); }
	}

	public static Room room
	{
		get { return networkingPeer.mCurrentGame; }
	}

	public static bool isMasterClient
	{
		get { return offlineMode || (room != null && player.ID == NetworkingPeer.LocalActorNr); }
	}

	/// <summary>Server time in seconds; the stand-in's server clock runs from the start of the run.</summary>
	public static double time
	{
		get { return (uint)networkingPeer.ServerTimeInMilliSeconds / 1000.0; }
	}

	public static int GetPing()
	{
		return networkingPeer.RoundTripTime;
	}

	public static void FetchServerTimestamp()
	{
	}

	public static void SetPlayerCustomProperties(Hashtable customProperties)
	{
		if (customProperties == null)
		{
			customProperties = new Hashtable();
			foreach (var key in player.customProperties.Keys)
				customProperties[key] = null;
		}
		player.SetCustomProperties(customProperties);
	}

	public static int AllocateViewID()
	{
		int owner = player.ID < 0 ? 0 : player.ID;
		_lastUsedViewSubId = _lastUsedViewSubId % (MAX_VIEW_IDS - 1) + 1;
		return owner * MAX_VIEW_IDS + _lastUsedViewSubId;
	}

	/// <summary>Removes the player's buffered RPCs from the server; offline there are none.</summary>
	public static void RemoveRPCs(PhotonPlayer targetPlayer)
	{
	}

	public static void RemoveRPCs(PhotonView targetPhotonView)
	{
	}

	public static void Disconnect()
	{
		networkingPeer.Disconnect();
	}

	private sealed class NoListener : IPhotonPeerListener
	{
		public void DebugReturn(DebugLevel level, string message)
		{
		}

		public void OnOperationResponse(OperationResponse operationResponse)
		{
		}

		public void OnStatusChanged(StatusCode statusCode)
		{
		}

		public void OnEvent(EventData eventData)
		{
		}
	}
}
