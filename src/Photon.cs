using System.Collections.Generic;
public class FriendInfo
{
	public string Name { get; protected internal set; }
	public bool IsOnline { get; protected internal set; }
	public string Room { get; protected internal set; }
	public bool IsInRoom
	{
		get
		{
			return this.IsOnline && !string.IsNullOrEmpty(this.Room);
		}
	}
	public override string ToString()
	{
		return string.Format("{0}\t is: {1}", this.Name, !this.IsOnline ? "offline" : this.IsInRoom ? "playing" : "on master");
	}
}
public class ActorProperties
{
	public const byte PlayerName = 255;
	public const byte IsInactive = 254;
}
public class GameProperties
{
	public const byte MaxPlayers = 255;
	public const byte IsVisible = 254;
	public const byte IsOpen = 253;
	public const byte PlayerCount = 252;
	public const byte Removed = 251;
	public const byte PropsListedInLobby = 250;
	public const byte CleanupCacheOnLeave = 249;
}
public class EventCode
{
	public const byte GameList = 230;
	public const byte GameListUpdate = 229;
	public const byte QueueState = 228;
	public const byte Match = 227;
	public const byte AppStats = 226;
	public const byte TypedLobbyStats = 224;
	[System.Obsolete("TCP routing was removed after becoming obsolete.")] public const byte AzureNodeInfo = 210;
	public const byte Join = 255;
	public const byte Leave = 254;
	public const byte PropertiesChanged = 253;
	[System.Obsolete("Use PropertiesChanged now.")] public const byte SetProperties = 253;
}
