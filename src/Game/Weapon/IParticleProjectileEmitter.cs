/*
 * Emits a particle projectile at a position with a given velocity.
 */
using UnityEngine;

namespace Game.Weapon
{
	public interface IParticleProjectileEmitter
	{
		void Emit(Vector3 position, Vector3 velocity);
	}
}
