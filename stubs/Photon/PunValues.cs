// Stand-in for Photon PUN: rooms, players, the serialization stream and its message info.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class RoomOptions
{
	public bool isVisible = true;
	public bool isOpen = true;
	public byte maxPlayers;
	public bool cleanupCacheOnLeave = true;
	public Hashtable customRoomProperties;
}

public class Room
{
	public Room(string roomName, RoomOptions options)
	{
		name = roomName;
		var roomOptions = options ?? new RoomOptions();
		isVisible = roomOptions.isVisible;
		isOpen = roomOptions.isOpen;
		maxPlayers = roomOptions.maxPlayers;
		customProperties = roomOptions.customRoomProperties ?? new Hashtable();
	}

	public string name { get; internal set; }

	public bool isVisible { get; set; }

	public bool isOpen { get; set; }

	public byte maxPlayers { get; set; }

	public int playerCount { get; internal set; }

	public Hashtable customProperties { get; internal set; }
}

public class PhotonPlayer
{
	public PhotonPlayer(bool isLocal, int actorID, string name)
	{
		this.isLocal = isLocal;
		ID = actorID;
		this.name = name;
		customProperties = new Hashtable();
	}

	public int ID { get; internal set; }

	public string name { get; set; }

	public bool isLocal { get; private set; }

	public Hashtable customProperties { get; internal set; }

	/// <summary>Merges the properties into this player's own (a null value removes its key).</summary>
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null)
			return;
		foreach (var pair in propertiesToSet)
		{
			if (pair.Value == null)
				customProperties.Remove(pair.Key);
			else
				customProperties[pair.Key] = pair.Value;
		}
	}

	public static PhotonPlayer Find(int ID)
	{
		PhotonPlayer player;
		var actors = PhotonNetwork.networkingPeer.mActors;
		if (actors.TryGetValue(ID, out player))
			return player;
		return PhotonNetwork.player.ID == ID ? PhotonNetwork.player : null;
	}

	public override string ToString()
	{
		return string.Format("#{0:00} '{1}'", ID, name);
	}
}

/// <summary>Written by the owner of a view and read by the others, value by value in order.</summary>
public class PhotonStream
{
	private readonly List<object> _data;
	private int _currentItem;

	public PhotonStream(bool write, object[] incomingData)
	{
		isWriting = write;
		_data = incomingData == null ? new List<object>() : new List<object>(incomingData);
	}

	public bool isWriting { get; private set; }

	public bool isReading
	{
		get { return !isWriting; }
	}

	public int Count
	{
		get { return _data.Count; }
	}

	public void SendNext(object obj)
	{
		// A value sent to a reading stream is dropped with no message, and ReceiveNext on a
		// writing stream just gives null; PUN logs an error in both cases.
		if (isWriting)
			_data.Add(obj);
	}

	public object ReceiveNext()
	{
		if (isWriting || _currentItem >= _data.Count)
			return null;
		return _data[_currentItem++];
	}

	public object[] ToArray()
	{
		return _data.ToArray();
	}
}

public struct PhotonMessageInfo
{
	private readonly int _timeInt;

	public PhotonMessageInfo(PhotonPlayer player, int timestamp)
	{
		sender = player;
		_timeInt = timestamp;
	}

	public PhotonPlayer sender { get; private set; }

	public double timestamp
	{
		get { return (uint)_timeInt / 1000.0; }
	}
}

/// <summary>PUN's settings asset: the RPC names that are sent by index.</summary>
public class ServerSettings
{
	public List<string> RpcList = new List<string>();
}
