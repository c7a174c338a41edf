using UnityEngine;

namespace Game.Weapon
{
	/// <summary>
	/// A weapon whose projectiles are particles; the emitter hands it each particle collision.
	/// </summary>
	public interface IParticleWeapon
	{
		void ProcessHit(IParticleProjectileEmitter emitter, GameObject hitObject, ref ParticleCollisionEvent hit);
	}
}
