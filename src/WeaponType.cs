/// <summary>
/// Weapon kinds as distinct powers of two, with None as zero.
/// </summary>
public enum WeaponType
{
	None = 0,
	Cannon = 1,
	Rocket = 2,
	HomingMissile = 4,
	Artillery = 8,
	Energy = 16,
	Heavy = 32,
	Charge = 64
}
