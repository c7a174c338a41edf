/// <summary>
/// Bits of the room's "ServerFeatures" flags that turn on a server-side rule of the match.
/// </summary>
public static class ServerFeature
{
	public const long CalculateDamageOnServer = 1L << 0;
	public const long StrictHitValidation = 1L << 1;
	public const long UsePhysicsController = 1L << 2;
	public const long ValidateAbilities = 1L << 3;
	public const long ValidateMouseHit = 1L << 4;
	public const long IncreasedPhysicalWeaponModifier = 1L << 5;
}
