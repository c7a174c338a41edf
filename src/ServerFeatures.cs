/// <summary>
/// Server feature bits as long constants, each a distinct power of two, so several combine with
/// bitwise OR: SpawnPlayer with MatchStart gives 9.
/// </summary>
public static class ServerFeatures
{
	public const string Key = "ServerFeatures";
	public const long SpawnPlayer = 1L;
	public const long ZoneCapture = 2L;
	public const long WinCondition = 4L;
	public const long MatchStart = 8L;
	public const long DamageCalculatedOnServer = 16L;
	public const long DisableClientUpdateHP = 32L;
	public const long SyncAbilityOnServer = 64L;
	public const long SendRapidHits = 128L;
	public const long EnableKinematicRemoteActors = 256L;
	public const long DamageFromPhysicalWeaponModificator = 512L;
}
