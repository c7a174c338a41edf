/*
 * A particle system owned by one weapon. SetWeapon binds the weapon and the projectile lifetime,
 * Emit spawns one particle from the template, and each collision event is passed to the bound
 * weapon.
 */
using UnityEngine;

namespace Game.Weapon
{
	// Двухуровневый частичный эффект: уровень частиц, уровень регистрации попаданий на них
	public class ParticleProjectileEmitter : MonoBehaviour, IParticleProjectileEmitter
	{
		[SerializeField]
		private ParticleSystem _emitter;

		private ParticleSystem.Particle _particle;
		private ParticleCollisionEvent[] _collisionEvents;
		private IParticleWeapon _weapon;

		/// <summary>
		/// Must be called before any particle collides, because OnParticleCollision calls _weapon
		/// without a check.
		/// </summary>
		public void SetWeapon(IParticleWeapon weapon, float projectileLifetime)
		{
			_weapon = weapon;
			_particle.startLifetime = _particle.remainingLifetime = projectileLifetime;
		}

		public void Emit(Vector3 position, Vector3 velocity)
		{
			_particle.position = position;
			_particle.velocity = velocity;
			_emitter.Emit(_particle);
		}

		private void Awake()
		{
			// The buffer limits each collision callback to 64 events.
			_collisionEvents = new ParticleCollisionEvent[64];

			_particle.startColor = _emitter.startColor;
			_particle.startSize = _emitter.startSize;
		}

		private void OnParticleCollision(GameObject hitObject)
		{
			for(int i = 0, count = _emitter.GetCollisionEvents(hitObject, _collisionEvents); i != count; ++i)
			{
				_weapon.ProcessHit(this, hitObject, ref _collisionEvents[i]);
			}
		}
	}
}
