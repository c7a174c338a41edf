/*
 * One particle system shared by up to 64 weapons. Each weapon registers for a slot id and emits
 * through Emit. Each particle collision goes to the weapon whose id is rebuilt from bits of the
 * colliding particle's velocity.
 */
using UnityEngine;

namespace Game.Weapon
{
	public class ParticleProjectileController : MonoBehaviour, IParticleProjectileEmitter
	{
		private ParticleSystem.Particle _particle;
		private ParticleSystem _emitter;
		private ParticleCollisionEvent[] _collisionEvents;
		private IParticleWeapon[] _weapons;

		/// <summary>
		/// Returns the first free slot, or uint.MaxValue when all 64 slots are taken.
		/// </summary>
		public uint RegisterWeapon(IParticleWeapon weapon)
		{
			for(uint i = 0; i != 64u; ++i)
			{
				if(_weapons[i] == null)
				{
					_weapons[i] = weapon;
					return i;
				}
			}
			return uint.MaxValue;
		}

		public void UnregisterWeapon(uint id)
		{
			_weapons[id] = null;
		}

		public void Emit(Vector3 position, Vector3 velocity)
		{
			_particle.position = position;
			_particle.velocity = velocity;
			_emitter.Emit(_particle);
		}

		/// <summary>
		/// The emission template copies the emitter's start color, size and lifetime.
		/// </summary>
		private void Awake()
		{
			_collisionEvents = new ParticleCollisionEvent[64];
			_weapons = new IParticleWeapon[64];

			_emitter = GetComponent<ParticleSystem>();

			_particle.startColor = _emitter.startColor;
			_particle.startSize = _emitter.startSize;

			float lifetime = _emitter.startLifetime;
			_particle.remainingLifetime = lifetime;
			_particle.startLifetime = lifetime;
		}

		/// <summary>
		/// At most 64 events are read per callback, the size of the buffer.
		/// </summary>
		private void OnParticleCollision(GameObject hitObject)
		{
			for(int i = 0, count = _emitter.GetCollisionEvents(hitObject, _collisionEvents); i != count; ++i)
			{
				ProcessHit(hitObject, ref _collisionEvents[i]);
			}
		}

		private void ProcessHit(GameObject hitObject, ref ParticleCollisionEvent hit)
		{
			var velocityVector = hit.velocity;
			// Bits 3–4 of x become id bits 0–1, y gives bits 2–3 and z gives bits 4–5, for a range
			// of 0–63. For example, x bit 3 set and y bit 4 set give 1 | 8 = 9.
			uint weaponId
				= ((BitConverter32.ToUint(velocityVector.x) & 24/*0000000000011000b*/) >> 3)
				| ((BitConverter32.ToUint(velocityVector.y) & 24/*0000000000011000b*/) >> 1)
				| ((BitConverter32.ToUint(velocityVector.z) & 24/*0000000000011000b*/) << 1);
			
			var weapon = _weapons[weaponId];
			if(weapon != null)
			{
				weapon.ProcessHit(this, hitObject, ref hit);
			}
		}
	}
}
