/*
 * Base class for beam weapons drawn as a dynamic mesh. Awake creates the mesh and prepares a
 * reusable hit particle, Start lets subclasses fill their buffers, and OnActorStart attaches a
 * MeshFilter and a hidden MeshRenderer to this object or to a separate world-space object. Each
 * MakeShot raycasts along the shot, passes through colliders of the firing actor, reshapes the
 * mesh to the hit distance, emits a hit particle and applies distance-scaled damage. It then shows
 * the renderer and requests updates until DoUpdate hides it after _energyMeshDeactivationDelay.
 */
using Game.Damage;
using Game.Utils;
using UnityEngine;

namespace Game.Weapon
{
	public abstract class EnergyMeshWeapon : UpdatableShootingWeapon
	{
		private const float RaycastItarationOffset = 0.1f;

		protected float _timeToEnergyMeshDeactivation;
		protected float _invEnergyMaxRange;
		protected bool _isEnergyMeshActive;
		protected Transform _energyMeshRendererTransform;

		private MeshRenderer _energyMeshRenderer;
		private Mesh _energyMesh;
		
		private bool _hasHitParticleSystem;
		private ParticleSystem.Particle _hitParticle;

		[SerializeField]
		protected float _energyMeshDeactivationDelay;
		[SerializeField]
		protected float _energyMaxRange;
		[SerializeField]
		protected float _accumulationRate;
		[SerializeField]
		protected Material _energyMeshMaterial;
		[SerializeField]
		private bool _useWorldSpace;
		[SerializeField]
		float _hitParticleOffset;
		[SerializeField]
		float _hitParticleLifetimeMin;
		[SerializeField]
		float _hitParticleLifetimeRange;
		[SerializeField]
		float _hitParticleSizeMin;
		[SerializeField]
		float _hitParticleSizeRange;
		[SerializeField]
		float _hitParticleRotationMin;
		[SerializeField]
		float _hitParticleRotationRange;
		[SerializeField]
		private ParticleSystem _hitParticleSystem;

		public float accumulationRate
		{
			get
			{
				return _accumulationRate;
			}
		}

		public float energyMaxRange
		{
			get
			{
				return _energyMaxRange;
			}
			set
			{
				// Clamped to at least maxRange so the damage ratio in CalculateDamageValue stays
				// non-negative for any hit within maxRange.
				if (value < maxRange)
					_energyMaxRange = maxRange;
				else
					_energyMaxRange = value;

				_invEnergyMaxRange = 1f / _energyMaxRange;
			}
		}

		public float energyMeshDeactivationDelay
		{
			get
			{
				return _energyMeshDeactivationDelay;
			}
			set
			{
				SetEnergyMeshDeactivationDelay(value);
			}
		}

		protected virtual void SetEnergyMeshDeactivationDelay(float value)
		{
			_energyMeshDeactivationDelay = value;
		}

		protected override void Awake()
		{
			base.Awake();

			// Reassigned through the setter to clamp the range and compute the inverse.
			energyMaxRange = _energyMaxRange;
			// Virtual call so subclasses such as EnergyArc can derive values from the delay.
			SetEnergyMeshDeactivationDelay(_energyMeshDeactivationDelay);
			
			_energyMesh = CreateEnergyMesh();
			_hasHitParticleSystem = _hitParticleSystem != null;
			if (_hasHitParticleSystem)
			{
				var lifetime = _hitParticleSystem.startLifetime;
				// Defaults come from the particle system; ProcessHit overwrites lifetime, size,
				// rotation and position per hit.
				_hitParticle.remainingLifetime = _hitParticle.startLifetime = lifetime;
				_hitParticle.startColor = _hitParticleSystem.startColor;
				_hitParticle.velocity = new Vector3(0, 0, _hitParticleSystem.startSpeed);
			}

			damageInfo = CreateDamageInfo();
		}

		protected override void Start()
		{
			base.Start();
			InitEnergyMesh(_energyMesh);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			if (_energyMesh != null)
				Object.Destroy(_energyMesh);
			_energyMesh = null;
		}

		public override void OnActorStart()
		{
			base.OnActorStart();

			GameObject go;
			if (_useWorldSpace)
			{
				// New object without a parent, so MakeShot's localPosition is a world position.
				go = new GameObject("EnergyMeshRenderer");
				_energyMeshRendererTransform = go.transform;
			}
			else
				go = gameObject;

			go.AddComponent<MeshFilter>().sharedMesh = _energyMesh;
			_energyMeshRenderer = go.AddComponent<MeshRenderer>();
			_energyMeshRenderer.sharedMaterial = _energyMeshMaterial;
			// Hidden until the first shot.
			_energyMeshRenderer.enabled = false;
		}

		protected override void RemoveComponent()
		{
			if (_energyMeshRenderer != null)
			{
				if (_useWorldSpace)
				{
					// The separate object is destroyed whole; otherwise only the added components
					// are removed.
					Destroy(_energyMeshRenderer.gameObject);
				}
				else
				{
					Destroy(_energyMeshRenderer);
					var mf = GetComponent<MeshFilter>();
					if (mf != null)
						Destroy(mf);
				}
			}
			_energyMeshRenderer = null;
			_energyMeshRendererTransform = null;

			base.RemoveComponent();
		}

		protected override void MakeShot()
		{
			if (_useWorldSpace)
			{
				_energyMeshRendererTransform.localPosition = lastShotPosition;
				_energyMeshRendererTransform.forward = lastShotDirection;
			}

			RaycastHit hit;
			var pos = lastShotPosition;
			damageInfo.serverShotTime = ServerShotTime();
			var maxRange = this.maxRange;
			var travelled = 0f;
			// Repeats the raycast past the actor's own colliders.
			while (true)
			{
				if (Physics.Raycast(pos, lastShotDirection, out hit, maxRange, (int)CollisionLayerMask))
				{
					var iface = Common.Iface.FindIface<IHitable>(hit.collider.gameObject);
					// A hit without an IHitable, or owned by another actor, ends the beam there.
					if (iface == null || !ReferenceEquals(iface.owner, actor))
					{
						// Adds the distance skipped so far, making it relative to the shot origin.
						hit.distance += travelled;
						UpdateEnergyMesh(hit.distance, _energyMesh);
						ProcessHit(iface, ref hit);
					}
					else
					{
						// E.g. an own collider at 2 restarts the ray at 2.1, with travelled 2.1
						// and 2.1 less range.
						pos = hit.point + lastShotDirection * RaycastItarationOffset;
						travelled += hit.distance + RaycastItarationOffset;
						maxRange -= hit.distance + RaycastItarationOffset;
						continue;
					}
				}
				else
					UpdateEnergyMesh(this.maxRange, _energyMesh);
				break;
			}

			// Each shot pushes the hide time forward.
			_timeToEnergyMeshDeactivation = Time.time + _energyMeshDeactivationDelay;
			if (!_isEnergyMeshActive)
			{
				_energyMeshRenderer.enabled = _isEnergyMeshActive = true;
				RequireUpdate();
			}
			base.MakeShot();
		}

		protected virtual void ProcessHit(IHitable hitable, ref RaycastHit hit)
		{
			if (_hasHitParticleSystem)
			{
				var seed = Rand.instance.uintValue;
				// One random value drives lifetime, size and rotation, so they vary together.
				var rand = Rand.GetFloatValue(seed);
				_hitParticle.randomSeed = seed;

				_hitParticle.position = new Vector3(0, 0, hit.distance - _hitParticleOffset);

				float val = _hitParticleLifetimeMin + _hitParticleLifetimeRange * rand;
				_hitParticle.remainingLifetime = _hitParticle.startLifetime = val;

				val = _hitParticleSizeMin + _hitParticleSizeRange * rand;
				_hitParticle.startSize = val;

				val = _hitParticleRotationMin + _hitParticleRotationRange * rand;
				_hitParticle.rotation = val;

				_hitParticleSystem.Emit(_hitParticle);
			}

			var hitPoint = hit.point;
			ProcessHit(hitable, hitPoint, hit.normal);
			CalculateDamageValue(hitable, hitPoint, hit);
		}

		protected virtual void CalculateDamageValue(IHitable hitable, Vector3 hitPoint, RaycastHit hit)
		{
			if (hitable != null)
			{
				var targetDamageController = hitable.damageController;
				// Damage applies only if the collider's layer is in DamageLayerMask.
				if (targetDamageController != null && ((1 << hit.collider.gameObject.layer) & (int)DamageLayerMask) != 0)
				{
					// E.g. shotInterval 0.1, energy range 40 and distance 10 give 0.1*30/40 =
					// 0.075.
					var deltaDamage = shotInterval * (_energyMaxRange - hit.distance) * _invEnergyMaxRange;
					var damage = GetDamage(targetDamageController);
					var dotController = hitable.dotController;
					if (dotController != null)
					{
						var dtDamage = _accumulationRate * deltaDamage;
						// The DOT controller is fed _accumulationRate*deltaDamage and its result
						// scales the damage.
						damage *= dotController.AccumulateValue(dtDamage, ref hitPoint);
					}
					damageInfo.damage = damage * deltaDamage;
					damageInfo.hitable = hitable;
					damageInfo.point = hitPoint;
					damageInfo.distance = WeaponUtils.GetDamageDistanceSqrForClanQuest(this, hitable);
					targetDamageController.AffectHp(damageInfo);
				}
			}
		}

		protected HitDamageInfo damageInfo { get; set; }

		protected virtual HitDamageInfo CreateDamageInfo()
		{
			return new HitDamageInfo{ causer = this };
		}

		public override void DoUpdate()
		{
			base.DoUpdate();
			if (_isEnergyMeshActive && _timeToEnergyMeshDeactivation <= Time.time)
			{
				_energyMeshRenderer.enabled = _isEnergyMeshActive = false;
				// Balances the RequireUpdate made when the mesh was shown.
				UnrequireUpdate();
			}
		}

		protected virtual Mesh CreateEnergyMesh()
		{
			// Runtime-only mesh marked dynamic for frequent rewrites; destroyed in OnDestroy.
			var mesh = new Mesh { hideFlags = HideFlags.DontSave };
			mesh.name = "EnergyMeshWeaponMesh";

			mesh.MarkDynamic();
			return mesh;
		}

		protected virtual void InitEnergyMesh(Mesh mesh)
		{
		}

		protected abstract void UpdateEnergyMesh(float length, Mesh mesh);

		protected virtual float GetDamage(IDamageController targetDamageController)
		{
			return Damage;
		}
	}
}
