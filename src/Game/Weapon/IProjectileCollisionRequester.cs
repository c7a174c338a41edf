using UnityEngine;

namespace Game.Weapon
{
	/// <summary>
	/// The owner of traced projectiles: the collision manager tells it when one hits something or
	/// runs out of lifetime.
	/// </summary>
	public interface IProjectileCollisionRequester
	{
		void OnProjectileHit(Projectile projectile, ref RaycastHit hit);

		void OnProjectileExpired(Projectile projectile);
	}
}
