namespace Game.Weapon
{
	/// <summary>
	/// A weapon whose hits damage everything within a radius.
	/// </summary>
	public interface ISplashWeapon
	{
		float damageRadius { get; }
	}
}
