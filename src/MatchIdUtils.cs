/// <summary>
/// Derives indexes from a match id hash: shifting left 32 and then right 40 keeps hash bits 8 to
/// 31, and the spawn preset uses only bits 8 to 15. A count of zero throws.
/// </summary>
public class MatchIdUtils
{
	public MatchIdUtils()
	{
	}
	
	public static int SpawnPointPresetIndex(string matchId, int pointsCount)
	{
		var matchIdHash = ((ulong) MurmurHash2UInt32Hack.Hash(matchId)) << 32;
		return (int) (matchIdHash >> 40 & 0xFF) % pointsCount;
	}
	
	public static int CaptureZoneIndex(string matchId, int capptureZonesCount)
	{
		var matchIdHash = ((ulong) MurmurHash2UInt32Hack.Hash(matchId)) << 32;
		return (int) (matchIdHash >> 40) % capptureZonesCount;
	}
}
