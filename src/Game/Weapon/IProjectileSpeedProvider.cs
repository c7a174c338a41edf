/*
 * Exposes one read-only value: a projectile speed.
 */
namespace Game.Weapon
{
	public interface IProjectileSpeedProvider
	{
		float projectileSpeed { get; }
	}
}
