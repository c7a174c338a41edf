/*
 * Hitscan beam weapon. MakeShot casts a ray along the shot direction and passes through colliders
 * owned by the shooting actor. It aims the ProtonStream at the first other hit, or at full range,
 * and for a hit it emits a particle and applies damage scaled by distance and shot interval. Each
 * shot pushes the deactivation time back, and DoUpdate turns the stream off and drops update
 * requests once that time passes without a new shot.
 */
using UnityEngine;
using Game.Damage;
using Game.Utils;

namespace Game.Weapon
{
	public class ProtonStreamWeapon : UpdatableShootingWeapon
	{
		private float _timeToEnergyMeshDeactivation;
		private bool _isEnergyMeshActive;
		private ParticleSystem.Particle _hitParticle;

	    [SerializeField]
        protected float _deactivationDelay;
        [SerializeField]
        protected float _energyMaxRange;

	    [SerializeField]
        protected float _accumulationRate;
        [SerializeField]
        private float _hitParticleOffset;
        [SerializeField]
	    private float _hitParticleLifetimeMin;
        [SerializeField]
	    private float _hitParticleLifetimeRange;
		[SerializeField]
		private float _hitParticleSizeMin;
		[SerializeField]
		private float _hitParticleSizeRange;
		[SerializeField]
		private float _hitParticleRotationMin;
		[SerializeField]
		private float _hitParticleRotationRange;
		[SerializeField]
		private ParticleSystem _hitParticleSystem;
	    [SerializeField]
        private ProtonStream _stream;

	    public float accumulationRate { get { return _accumulationRate; } }

		public float energyMaxRange
		{
			get
			{
				return _energyMaxRange;
			}
			set
			{
				// Keeps energyMaxRange at least maxRange, so the divisor in CalculateDamageValue
				// covers every ray hit and the distance factor stays non-negative.
				_energyMaxRange = Mathf.Max(value, maxRange);
			}
		}

		protected override void Awake()
		{
			base.Awake();

			if (null != _hitParticleSystem)
			{
				// Copies the system's default lifetime, colour and speed into the reused particle
				// template.
				var hitParticleSystemLifetime = _hitParticleSystem.startLifetime;
				_hitParticle.remainingLifetime = hitParticleSystemLifetime;
				_hitParticle.startLifetime = hitParticleSystemLifetime;
				_hitParticle.startColor = _hitParticleSystem.startColor;
				_hitParticle.velocity = new Vector3(0f, 0f, _hitParticleSystem.startSpeed);
			}

			// A single HitDamageInfo is reused and rewritten for every hit.
			damageInfo = new HitDamageInfo { causer = this };
			_stream.enabled = false;
		}

		protected override void MakeShot()
		{
			var lastPos = lastShotPosition;
			RaycastHit hit;
			damageInfo.serverShotTime = ServerShotTime();
			float range = maxRange;
			float travelled = 0f;
			while (true)
			{
				if (!Physics.Raycast(lastPos, lastShotDirection, out hit, range, (int)CollisionLayerMask))
				{
					_stream.SetTarget(lastPos + transform.forward * range);
					break;
				}

				var hitable = Common.Iface.FindIface<IHitable>(hit.collider.gameObject);
				if (null != hitable && hitable.owner == actor)
				{
					// Restarts 0.1 past the actor's own collider so the next cast doesn't hit it
					// again. Example: own collider at 3, then a target 2 further gives a new
					// origin at 3.1, and after the next hit travelled + 2 = 5.1 from the first
					// origin.
					const float RaycastItarationOffset = 0.1f;
					lastPos = hit.point + lastShotDirection * RaycastItarationOffset;
					travelled += hit.distance + RaycastItarationOffset;
					range -= hit.distance + RaycastItarationOffset;
					continue;
				}

				_stream.SetTarget(hit.point);
				// Makes hit.distance measure from the first origin, so particle placement and
				// damage falloff include the skipped segments.
				hit.distance += travelled;
				ProcessHit(hitable, ref hit);
				break;
			}

			_timeToEnergyMeshDeactivation = Time.time + _deactivationDelay;
			if (!_stream.enabled)
			{
				_stream.enabled = true;
				// Asks for DoUpdate calls only while the stream is visible.
				RequireUpdate();
			}

			base.MakeShot();
		}

		protected virtual void ProcessHit(IHitable hitable, ref RaycastHit hit)
		{
			if (null != _hitParticleSystem)
			{
				uint randomSeed = Utils.Rand.instance.uintValue;
			    // One random value drives lifetime, size and rotation together, so a long-lived
			    // hit particle is also the largest one.
			    float value = Utils.Rand.GetFloatValue(randomSeed);
				_hitParticle.randomSeed = randomSeed;
				// The particle sits on the local z axis at the hit distance minus
				// _hitParticleOffset.
				_hitParticle.position = new Vector3(0f, 0f, hit.distance - _hitParticleOffset);
			    float sscalar = (_hitParticleLifetimeMin + _hitParticleLifetimeRange * value);
				_hitParticle.remainingLifetime = sscalar;
				_hitParticle.startLifetime = sscalar;
				sscalar = (_hitParticleSizeMin + _hitParticleSizeRange * value);
				_hitParticle.remainingLifetime = _hitParticle.startLifetime;
				_hitParticle.startSize = sscalar;
				sscalar = (_hitParticleRotationMin + _hitParticleRotationRange * value);
				_hitParticle.remainingLifetime = _hitParticle.startLifetime;
				_hitParticle.rotation = sscalar;
				_hitParticleSystem.Emit(_hitParticle);
			}

			Vector3 point = hit.point;
			ProcessHit(hitable, point, hit.normal);
			CalculateDamageValue(hitable, point, hit);
		}

        private HitDamageInfo damageInfo { get; set; }

	    protected virtual void CalculateDamageValue(IHitable hitable, Vector3 hitPoint, RaycastHit hit)
		{
			if (null == hitable)
			{
				return;
			}
			var damageController = hitable.damageController;
			// Hits without a damage controller, or on a layer outside DamageLayerMask, do no
			// damage.
			if (null == damageController || (1 << hit.collider.gameObject.layer & (int)DamageLayerMask) == 0)
			{
				return;
			}

			// Damage falls off linearly to zero at _energyMaxRange and scales with shotInterval.
			// Interval 0.1, range 50 and distance 10 give 0.1 × 40/50 = 0.08.
			float accumulatioCoeff = shotInterval * (_energyMaxRange - hit.distance) / _energyMaxRange;
			float damage = this.Damage;
			var dotController = hitable.dotController;
			if (null != dotController)
			{
				float increment = _accumulationRate * accumulatioCoeff;
				// When a dot controller is present, its AccumulateValue result multiplies the
				// damage, fed by _accumulationRate times the same factor.
				damage *= dotController.AccumulateValue(increment, ref hitPoint);
			}
			damageInfo.damage = damage * accumulatioCoeff;
			damageInfo.hitable = hitable;
			damageInfo.point = hitPoint;
            damageInfo.distance = WeaponUtils.GetDamageDistanceSqrForClanQuest(this, hitable);
		    damageController.AffectHp(damageInfo);
		}

		public override void DoUpdate()
		{
			base.DoUpdate();

			// No shot has pushed the deadline back, so the beam hides and updates stop.
			if (_stream.enabled && _timeToEnergyMeshDeactivation <= Time.time)
			{
				_stream.enabled = false;
				UnrequireUpdate();
			}
		}
	}
}
