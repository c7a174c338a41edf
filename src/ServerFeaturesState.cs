/*
 * Holds a bitmask of server features read from a Photon room's "ServerFeatures" custom property.
 * If the room, its properties or that key is missing, the mask is empty.
 */
using ExitGames.Client.Photon;

public class ServerFeaturesState
{
	public ServerFeaturesState(long flags)
	{
		this._flags = flags;
	}

	public static ServerFeaturesState LoadFromRoomProperties(Room room)
	{
		if (room == null)
		{
			return new ServerFeaturesState(0L);
		}
		Hashtable customProperties = room.customProperties;
		if (customProperties == null)
		{
			return new ServerFeaturesState(0L);
		}
		if (!customProperties.ContainsKey("ServerFeatures"))
		{
			return new ServerFeaturesState(0L);
		}
		long flags = (long)customProperties["ServerFeatures"];
		return new ServerFeaturesState(flags);
	}

	public bool IsMasterClientControls(long feature)
	{
		return !this.IsServerControls(feature);
	}

	/// <summary>
	/// Requires every bit in feature, while HasFeature accepts any one of them. For example, flags
	/// 0b01 with feature 0b11 fail here but pass HasFeature.
	/// </summary>
	public bool IsServerControls(long feature)
	{
		return (this._flags & feature) == feature;
	}

	public bool HasFeature(long feature)
	{
		return (this._flags & feature) > 0L;
	}

	private readonly long _flags;
}
