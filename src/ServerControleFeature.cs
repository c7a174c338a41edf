/// <summary>
/// Bits of the room's "ServerFeatures" flags that give the server, not the master client,
/// control of a part of the match.
/// </summary>
public static class ServerControleFeature
{
	public const long Timers = 1L << 16;
	public const long MatchStart = 1L << 17;
}
