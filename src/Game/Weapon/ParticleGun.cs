/*
 * Fires projectiles that are drawn by one of two particle emitters and tracked as pooled
 * Projectile objects in a shared ProjectileCollisionManager. MakeShot emits one particle per
 * projectile and stores the projectile's pool id in that particle's randomSeed. It also raycasts
 * static geometry at once, so an early wall hit shortens the lifetime. The manager calls back
 * OnProjectileHit or OnProjectileExpired, which play effects, apply damage and mark the id in a
 * release bitmap. DoUpdate later kills the matching particles by seed and returns their ids to the
 * free list. Shots are also timed as bursts that switch on a faster shot interval after a delay
 * and switch it off after a pause.
 */
using BattleMechs.Client.Message.balance;
using Game.Common;
using Game.Damage;
using System;
using UnityEngine;

namespace Game.Weapon
{
	// Пулемёт, снаряд для которого реализован в виде двухуровневого частичного эффекта
	[AddComponentMenu("Game/Weapon/Particle Gun")]
	public class ParticleGun : UpdatableShootingWeapon, IProjectileCollisionRequester, IProjectileSpeedProvider
	{
		/// <summary>
		/// Multiplied by the projectile velocity to push a self-hitting projectile past the hit
		/// point; a velocity of length 500 moves it 0.25 units.
		/// </summary>
		[SerializeField]
		private float
			_reemitOffsetVelocityScale = 0.0005f;
		/// <summary>
		/// Shot interval used while accelerated fire is active; Awake replaces 0 with
		/// _shotInterval.
		/// </summary>
		[SerializeField]
		private float
			_acceleratedFireRateShotInterval = 10f;
		/// <summary>
		/// Burst length in seconds after which accelerated fire switches on; a value of 0 or less
		/// turns off all burst tracking in MakeShot and DoUpdate.
		/// </summary>
		[SerializeField]
		private float
			_acceleratedFireRateActivateDelay = -1f;
		/// <summary>
		/// Gap since the last burst shot after which DoUpdate ends the burst.
		/// </summary>
		[SerializeField]
		private float
			_acceleratedFireRateDeactivateDelay = -1f;
		/// <summary>
		/// Time after which the next shot may use the primary emitter again.
		/// </summary>
		private float
			_primaryEmitterMinTime = 0.0f;
		/// <summary>
		/// Minimum spacing between primary-emitter shots; shots inside the window use the secondary
		/// emitter.
		/// </summary>
		[SerializeField]
		private float
			_primaryProjectileInterval = 0.0f;
		/// <summary>
		/// Reused emission template; MakeShot overwrites its color, size, position, velocity and
		/// seed for every particle.
		/// </summary>
		private ParticleSystem.EmitParams
			_projectileParticle;
		private Color32
			_primaryProjectileStartColor;
		private float
			_primaryProjectileStartSize;
		private Color32
			_secondaryProjectileStartColor;
		private float
			_secondaryProjectileStartSize;
		[SerializeField]
		private ParticleSystem
			_primaryProjectileParticleEmitter;
		[SerializeField]
		private ParticleSystem
			_secondaryProjectileParticleEmitter;
		/// <summary>
		/// Layers raycast once per projectile at shot time to find a static hit in advance.
		/// </summary>
		[SerializeField]
		private LayerMask
			_staticCollisionLayerMask;
		/// <summary>
		/// Shared manager taken with Retain in Start and given back with Release in OnDestroy.
		/// </summary>
		private ProjectileCollisionManager
			_projectileCollisionManager;

		[SerializeField]
		private int
			_numProjectilesPerShot;
		[SerializeField]
		private float
			_horizDispersion = 0.0f;
		[SerializeField]
		private float
			_vertDispersion = 0.0f;
		[SerializeField]
		private float
			_projectileSpeed;
		[SerializeField]
		private bool
			_allowSelfCollision = false;

		/// <summary>
		/// Earliest time at which a marked projectile is due to be released; float.MaxValue means
		/// none is scheduled.
		/// </summary>
		private float
			_projectileReleaseTime = 0.0f;
		/// <summary>
		/// Counts of projectiles marked in the bitmap for each emitter, so DoUpdate scans only
		/// emitters that have marked particles and can stop scanning early.
		/// </summary>
		private int
			_primaryProjectileReleasePendingCount = 0;
		private int
			_secondaryProjectileReleasePendingCount = 0;
		/// <summary>
		/// One bit per pool id: id 37 lives in word 37 &gt;&gt; 5 = 1, bit 37 &amp; 31 = 5.
		/// </summary>
		private uint[]
			_projectileReleaseBitmap;
		/// <summary>
		/// Indexed by projectile id; the entries are created lazily in AllocateProjectile.
		/// </summary>
		private Projectile[]
			_projectilePool;
		private int
			_freeProjectileCount = 0;
		/// <summary>
		/// Stack of free ids; the top entry is at _freeProjectileCount - 1.
		/// </summary>
		private int[]
			_freeProjectileIndices;
		private bool
			_acceleratedFireRateActivated;
		/// <summary>
		/// Start time and last shot time of the current burst; both are null when no burst is
		/// running.
		/// </summary>
		private float?
			_serialFireStartTime;
		private float?
			_lastShotOnBurstTime;
		[SerializeField]
		private GameObject
			_heatEffect;

		/// <summary>
		/// The getter returns the accelerated interval while accelerated fire is active; the setter
		/// changes only the normal interval.
		/// </summary>
		public override float shotInterval
		{
			get
			{
				return !_acceleratedFireRateActivated ? _shotInterval : _acceleratedFireRateShotInterval;
			}
			set
			{
				_shotInterval = value;
			}
		}

		public int numProjectilesPerShot
		{
			get
			{
				return _numProjectilesPerShot;
			}
			set
			{
				_numProjectilesPerShot = value;
			}
		}

		/// <summary>
		/// damageInfo is built once here and reused for every hit.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();

			damageInfo = CreateDamageInfo();

			if(_acceleratedFireRateShotInterval == 0)
			{
				_acceleratedFireRateShotInterval = _shotInterval;
			}
		}

		protected override void Start()
		{
			base.Start();

			// Particle lifetime is the time needed to cover maxRange; for example, a range of 300
			// at speed 600 gives 0.5 seconds.
			_projectileParticle.startLifetime = maxRange / _projectileSpeed;

			// The emitter defaults are cached because EmitParams overrides color and size on every
			// emission.
			_primaryProjectileStartColor = _primaryProjectileParticleEmitter.startColor;
			_primaryProjectileStartSize = _primaryProjectileParticleEmitter.startSize;

			if(_secondaryProjectileParticleEmitter != null)
			{
				_secondaryProjectileStartColor = _secondaryProjectileParticleEmitter.startColor;
				_secondaryProjectileStartSize = _secondaryProjectileParticleEmitter.startSize;
			}
			else
			{
				// With no secondary emitter the primary window shrinks to zero length.
				_primaryProjectileInterval = 0.0f;
			}

			// All arrays start empty; the first AllocateProjectile call grows them.
			_projectileReleaseBitmap = Array<uint>.empty;
			_projectileReleaseTime = float.MaxValue;
			_projectileCollisionManager = ProjectileCollisionManager.Retain();
			_projectilePool = Array<Projectile>.empty;
			_freeProjectileIndices = Array<int>.empty;

			if(_heatEffect != null)
			{
				_heatEffect.SetActive(false);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// The weapon is removed from the manager before its shared reference is released.
			if(_projectileCollisionManager != null)
			{
				_projectileCollisionManager.Remove(this);
				_projectileCollisionManager = null;

				ProjectileCollisionManager.Release();
			}

			_primaryProjectileParticleEmitter = null;
			_secondaryProjectileParticleEmitter = null;
			_projectileReleaseBitmap = null;
			_projectilePool = null;
			_freeProjectileIndices = null;
		}

		public float horizDispersion
		{
			get
			{
				return _horizDispersion;
			}
			set
			{
				_horizDispersion = value;
			}
		}

		public float vertDispersion
		{
			get
			{
				return _vertDispersion;
			}
			set
			{
				_vertDispersion = value;
			}
		}

		public float projectileSpeed
		{
			get
			{
				return _projectileSpeed;
			}
		}

		protected override void MakeShot()
		{
			float time = Time.time;

			ParticleSystem projectileEmitter;
			var serverShotTime = ServerShotTime();

			var numProjectiles = _numProjectilesPerShot;
			bool isSecondary;

			// Example with interval 0.1: a shot at 1.0 uses the primary emitter and sets the limit
			// to 1.1, a shot at 1.05 uses the secondary emitter, and a shot at 1.12 uses the
			// primary again.
			if(_primaryEmitterMinTime < time)
			{
				_primaryEmitterMinTime = time + _primaryProjectileInterval;

				isSecondary = false;

				_projectileParticle.startColor = _primaryProjectileStartColor;
				_projectileParticle.startSize = _primaryProjectileStartSize;

				projectileEmitter = _primaryProjectileParticleEmitter;
			}
			else
			{
				isSecondary = true;

				_projectileParticle.startColor = _secondaryProjectileStartColor;
				_projectileParticle.startSize = _secondaryProjectileStartSize;

				projectileEmitter = _secondaryProjectileParticleEmitter;
			}
			// Each direction component gets an offset in [-half, +half]; z uses the horizontal
			// spread, so a dispersion of 0.02 gives offsets in [-0.01, 0.01].
			float halfHorDispersion = _horizDispersion * .5f;
			float halfVertDispersion = _vertDispersion * .5f;
			// The do-while loop emits at least one projectile, even when _numProjectilesPerShot is
			// 0 or negative.
			do
			{
				Vector3 projectileVelocity;

				projectileVelocity.x = lastShotDirection.x + UnityEngine.Random.value * _horizDispersion - halfHorDispersion;
				projectileVelocity.y = lastShotDirection.y + UnityEngine.Random.value * _vertDispersion - halfVertDispersion;
				projectileVelocity.z = lastShotDirection.z + UnityEngine.Random.value * _horizDispersion - halfHorDispersion;

				// The offsets are added before scaling, so the actual speed can differ slightly
				// from _projectileSpeed.
				projectileVelocity *= _projectileSpeed;

				_projectileParticle.position = lastShotPosition;
				_projectileParticle.velocity = projectileVelocity;

				var newProjectile = AllocateProjectile();

				// The seed must be set before Emit; CheckParticleToKill reads it back to find the
				// particle that belongs to a projectile.
				_projectileParticle.randomSeed = (uint)newProjectile.id;

				projectileEmitter.Emit(_projectileParticle, 1);

				newProjectile.position = lastShotPosition;
				newProjectile.velocity = projectileVelocity;
				newProjectile.lastTraceSegmentEnd = _projectileParticle.position;
				newProjectile.updateTime = time;
				newProjectile.isSecondary = isSecondary;
				newProjectile.serverShotTime = serverShotTime;

				RaycastHit hit;

				// A static hit within maxRange is found now; its effect is played later in
				// OnProjectileExpired.
				if(Physics.Raycast(lastShotPosition, projectileVelocity, out hit, maxRange, _staticCollisionLayerMask))
				{
					// For example, a wall 60 units away at speed 600 gives a lifetime of 0.1
					// seconds.
					newProjectile.lifetime = hit.distance / _projectileSpeed;
					newProjectile.hasStaticHit = true;
					newProjectile.staticHitPoint = hit.point;
					newProjectile.staticHitNormal = hit.normal;
				}
				else
				{
					newProjectile.lifetime = _projectileParticle.startLifetime;
					newProjectile.hasStaticHit = false;
				}

				_projectileCollisionManager.AddProjectile(newProjectile);
			}
			while(--numProjectiles > 0);

			// The burst logic below reads _nextShotMinTime after the base call and takes the shot
			// time as that value minus shotInterval.
			base.MakeShot();
			if(_acceleratedFireRateActivateDelay > 0 && !isReloading)
			{
				float shotTime = _nextShotMinTime - shotInterval;

				// The first shot of a burst records its start and calls RequireUpdate so DoUpdate
				// can detect the pause. For example, with a 2 s delay, a burst starting at 10.0
				// becomes accelerated on a shot at 12.0.
				if(_serialFireStartTime != null)
				{
					if(!_acceleratedFireRateActivated)
					{
						float? burstDuration = shotTime - _serialFireStartTime;

						if(burstDuration != null && burstDuration >= _acceleratedFireRateActivateDelay)
						{
							SetAcceleratedFireState(true);
						}
					}
					_lastShotOnBurstTime = shotTime;
				}
				else
				{
					_serialFireStartTime = _lastShotOnBurstTime = shotTime;
					RequireUpdate();
				}
			}
		}

		/// <summary>
		/// Reloading ends any running burst and drops accelerated fire.
		/// </summary>
		public override void Reload(float newAmmo, bool lockShooting)
		{
			base.Reload(newAmmo, lockShooting);
			if(_serialFireStartTime != null)
			{
				SetAcceleratedFireState(false);

				_serialFireStartTime = _lastShotOnBurstTime = null;
				RequireUpdate();
			}
		}

		/// <summary>
		/// Acts only when the state changes, and shows or hides the heat effect to match.
		/// </summary>
		private void SetAcceleratedFireState(bool activated)
		{
			if(_acceleratedFireRateActivated != activated)
			{
				_acceleratedFireRateActivated = activated;
				if(_heatEffect != null)
				{
					_heatEffect.SetActive(activated);
				}
			}
		}

		/// <summary>
		/// Called by the collision manager. A hit on the weapon's own actor, when self-collision is
		/// off, moves the projectile just past the hit point and adds it to the manager again, with
		/// no effect, damage or release.
		/// </summary>
		public virtual void OnProjectileHit(global::Game.Weapon.Projectile projectile, ref RaycastHit hit)
		{
			var hitController = hit.collider.gameObject;
			var hitable = hitController.FindIface<IHitable>();

			if(!_allowSelfCollision && hitable != null && object.ReferenceEquals(hitable.owner, actor))
			{
				projectile.lastTraceSegmentEnd = projectile.position = hit.point + projectile.velocity * _reemitOffsetVelocityScale;
				_projectileCollisionManager.AddProjectile(projectile);
				return;
			}

			// The hit effect plays for every hit that passes the self filter, even when no damage
			// follows.
			ProcessHit(hitable, hit.point, hit.normal);

			// Damage needs the collider's layer bit in DamageLayerMask (layer 9 tests bit 512) and
			// an owner other than the actor. With self-collision allowed, the actor's own parts
			// get the effect but no damage.
			if(hitable != null
				&& ((1 << hitController.layer) & (int)DamageLayerMask) != 0
				&& !object.ReferenceEquals(hitable.owner, actor))
			{
				var damageController = hitable.damageController;
				if(damageController != null)
				{
					// The shared damageInfo carries this projectile's server shot time into
					// InflictDamage.
					damageInfo.serverShotTime = projectile.serverShotTime;
					InflictDamage(damageController, ref hit, hitable);
				}
			}

			// Release is due once the projectile reaches the hit distance. Only the earliest due
			// time is kept, and an update is requested for it.
			float projectileReleaseTime = projectile.updateTime + hit.distance / projectileSpeed;
			if(projectileReleaseTime < _projectileReleaseTime)
			{
				_projectileReleaseTime = projectileReleaseTime;
				RequireUpdate();
			}
			// The particle keeps flying until DoUpdate runs after the release time.
			ScheduleProjectileRelease(projectile as ParticleGun.Projectile);
		}

		/// <summary>
		/// With a stored static hit, the effect plays at the stored point and the release is
		/// scheduled for the end of the lifetime. Otherwise the id is freed at once and the
		/// particle is left to its own lifetime.
		/// </summary>
		public virtual void OnProjectileExpired(global::Game.Weapon.Projectile projectile)
		{
			var particleGunProjectile = projectile as ParticleGun.Projectile;
			if(particleGunProjectile.hasStaticHit)
			{
				IHitable hitable = null;
				ProcessHit(hitable, particleGunProjectile.staticHitPoint, particleGunProjectile.staticHitNormal);

				float projectileReleaseTime = projectile.updateTime + projectile.lifetime;
				if(projectileReleaseTime < _projectileReleaseTime)
				{
					_projectileReleaseTime = projectileReleaseTime;
					RequireUpdate();
				}
				ScheduleProjectileRelease(particleGunProjectile);
			}
			else
			{
				ReleaseProjectile(projectile.id);
			}
		}

		/// <summary>
		/// Fills the shared damageInfo; the distance comes from
		/// WeaponUtils.GetDamageDistanceSqrForClanQuest.
		/// </summary>
		protected virtual void InflictDamage(IDamageController damageController, ref RaycastHit hit, IHitable hitable)
		{
			damageInfo.damage = Damage;
			damageInfo.hitable = hitable;
			damageInfo.point = hit.point;
			damageInfo.distance = WeaponUtils.GetDamageDistanceSqrForClanQuest(this, hitable);

			damageController.AffectHp(damageInfo);
		}

		/// <summary>
		/// Sets the id's bit and counts it against the emitter that drew it.
		/// </summary>
		private void ScheduleProjectileRelease(ParticleGun.Projectile projectile)
		{
			_projectileReleaseBitmap[projectile.id >> 5] |= 1u << (projectile.id & 31);
			if(projectile.isSecondary)
			{
				++_secondaryProjectileReleasePendingCount;
			}
			else
			{
				++_primaryProjectileReleasePendingCount;
			}
		}

		/// <summary>
		/// When no id is free, the pool doubles, with at least 4 slots. From empty it grows to 4
		/// with free ids [3,2,1,0], and id 0 is popped first. The next growth gives 8 with
		/// [7,6,5,4]. Bitmap words = (capacity - 1) &gt;&gt; 5 plus 1, so 64 slots need 2 words.
		/// </summary>
		private ParticleGun.Projectile AllocateProjectile()
		{
			if(_freeProjectileCount <= 0)
			{
				_freeProjectileCount = Mathf.Max(_projectilePool.Length, 4);

				int capacity = _projectilePool.Length + _freeProjectileCount;

				Array.Resize(ref _projectilePool, capacity);

				--capacity;

				int bitmapCapacity = (capacity >> 5) + 1;

				if(_projectileReleaseBitmap.Length < bitmapCapacity)
				{
					Array.Resize(ref _projectileReleaseBitmap, bitmapCapacity);
				}

				Array.Resize(ref _freeProjectileIndices, _freeProjectileCount);

				for(int i = 0; i != _freeProjectileCount; ++i)
				{
					// The new ids are stored in descending order, so the lowest new id is popped
					// first.
					_freeProjectileIndices[i] = capacity - i;
				}
			}
			int newProjectileId = _freeProjectileIndices[--_freeProjectileCount];

			var projectile = _projectilePool[newProjectileId];

			// A slot is filled on first use; its collision mask, owner and id are set only once.
			if(projectile == null)
			{
				projectile = new Projectile();

				projectile.collisionLayerMask = (int)CollisionLayerMask;
				projectile.owner = this;
				projectile.id = newProjectileId;

				_projectilePool[newProjectileId] = projectile;
			}

			return projectile;
		}

		/// <summary>
		/// Pushes the id onto the free stack and doubles the stack, with a minimum of 4, when it is
		/// full.
		/// </summary>
		private void ReleaseProjectile(int id)
		{
			if(_freeProjectileIndices.Length <= _freeProjectileCount)
			{
				Array.Resize(ref _freeProjectileIndices, Mathf.Max(_freeProjectileIndices.Length * 2, 4));
			}
			_freeProjectileIndices[_freeProjectileCount++] = id;
		}

		public override void DoUpdate()
		{
			base.DoUpdate();

			if(_acceleratedFireRateActivateDelay > 0)
			{
				if(_serialFireStartTime != null)
				{
					// For example, with a 0.5 s delay and the last shot at 12.0, an update at 12.6
					// ends the burst and stops requesting updates.
					var lastShotGap = Time.time - _lastShotOnBurstTime;
					if(lastShotGap != null && lastShotGap >= _acceleratedFireRateDeactivateDelay)
					{
						SetAcceleratedFireState(false);

						_serialFireStartTime = _lastShotOnBurstTime = null;
						UnrequireUpdate();
					}
				}
			}

			// Once the earliest due time has passed, every marked projectile is released, not only
			// those that are due.
			if(_projectileReleaseTime < Time.time)
			{
				_projectileReleaseTime = float.MaxValue;

				if(0 < _primaryProjectileReleasePendingCount)
				{
					int emittedProjectileCount;

					// Particles are copied into the shared static buffer, at most its 1024
					// entries. SetParticles writes them back so the ones killed here disappear.
					emittedProjectileCount = _primaryProjectileParticleEmitter.GetParticles(_particleBuffer);
					for(int i = 0; i < emittedProjectileCount; ++i)
					{
						// Scanning stops once every marked projectile for this emitter has been
						// matched.
						_primaryProjectileReleasePendingCount -= CheckParticleToKill(ref _particleBuffer[i]);
						if(_primaryProjectileReleasePendingCount <= 0)
						{
							break;
						}
					}
					_primaryProjectileParticleEmitter.SetParticles(_particleBuffer, emittedProjectileCount);
				}

				if(0 < _secondaryProjectileReleasePendingCount)
				{
					int emittedProjectileCount;

					emittedProjectileCount = _secondaryProjectileParticleEmitter.GetParticles(_particleBuffer);
					for(int i = 0; i < emittedProjectileCount; ++i)
					{
						_secondaryProjectileReleasePendingCount -= CheckParticleToKill(ref _particleBuffer[i]);
						if(_secondaryProjectileReleasePendingCount <= 0)
						{
							break;
						}
					}
					_secondaryProjectileParticleEmitter.SetParticles(_particleBuffer, emittedProjectileCount);
				}

				// Marked ids whose particle was not found among the copied particles are freed
				// through the bitmap.
				int releasePendingProjectileCount = _primaryProjectileReleasePendingCount + _secondaryProjectileReleasePendingCount;
				if(0 < releasePendingProjectileCount)
				{
					ReleasePendingProjectiles(releasePendingProjectileCount);
				}

				_primaryProjectileReleasePendingCount = 0;
				_secondaryProjectileReleasePendingCount = 0;

				// The bitmap is cleared so the next pass starts with no marks.
				Array.Clear(_projectileReleaseBitmap, 0, _projectileReleaseBitmap.Length);

				UnrequireUpdate();
			}
		}

		/// <summary>
		/// Seed 37 maps to word 1 with mask 32. The bit is cleared so the leftover scan cannot free
		/// the id twice, and a lifetime of -1 removes the particle.
		/// </summary>
		private int CheckParticleToKill(ref ParticleSystem.Particle particle)
		{
			int projectileId = (int)particle.randomSeed;
			int arrayIndex = projectileId >> 5;
			uint bitmask = 1u << (projectileId & 31);
			if((_projectileReleaseBitmap[arrayIndex] & bitmask) != 0)
			{
				_projectileReleaseBitmap[arrayIndex] &= ~bitmask;

				particle.randomSeed = 0;
				particle.remainingLifetime = -1;

				ReleaseProjectile(projectileId);
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// A binary search over halves, bytes, nibbles and bit pairs skips empty groups. Each set
		/// bit k frees id currentId + k, so the mask 0x104 frees ids base+2 and base+8.
		/// </summary>
		private void ReleasePendingProjectiles(int pendingCount)
		{
			if(0 < pendingCount)
			{
				for(int i = 0; i < _projectileReleaseBitmap.Length; ++i)
				{
					uint projectilePendingMask = _projectileReleaseBitmap[i];
					if(projectilePendingMask != 0)
					{
						// Word i covers ids i*32 through i*32+31.
						int currentId = i * 32;

						if((projectilePendingMask & 0x0000ffffu) != 0)
						{
							if((projectilePendingMask & 0x000000ffu) != 0)
							{
								if((projectilePendingMask & 0x0000000fu) != 0)
								{
									if((projectilePendingMask & 0x00000003u) != 0)
									{
										if((projectilePendingMask & 1) != 0)
										{
											ReleaseProjectile(currentId);
											--pendingCount;
										}
										if((projectilePendingMask & 2) != 0)
										{
											ReleaseProjectile(currentId + 1);
											--pendingCount;
										}
									}
									if((projectilePendingMask & 0x0000000cu) != 0)
									{
										if((projectilePendingMask & 4) != 0)
										{
											ReleaseProjectile(currentId + 2);
											--pendingCount;
										}
										if((projectilePendingMask & 8) != 0)
										{
											ReleaseProjectile(currentId + 3);
											--pendingCount;
										}
									}
								}
								if((projectilePendingMask & 0x000000f0u) != 0)
								{
									if((projectilePendingMask & 0x00000030u) != 0)
									{
										if((projectilePendingMask & 16) != 0)
										{
											ReleaseProjectile(currentId + 4);
											--pendingCount;
										}
										if((projectilePendingMask & 32) != 0)
										{
											ReleaseProjectile(currentId + 5);
											--pendingCount;
										}
									}
									if((projectilePendingMask & 0x000000c0u) != 0)
									{
										if((projectilePendingMask & 64) != 0)
										{
											ReleaseProjectile(currentId + 6);
											--pendingCount;
										}
										if((projectilePendingMask & 128) != 0)
										{
											ReleaseProjectile(currentId + 7);
											--pendingCount;
										}
									}
								}
							}
							if((projectilePendingMask & 0x0000ff00u) != 0)
							{
								if((projectilePendingMask & 0x00000f00u) != 0)
								{
									if((projectilePendingMask & 0x00000300u) != 0)
									{
										if((projectilePendingMask & 0x00000100u) != 0)
										{
											ReleaseProjectile(currentId + 8);
											--pendingCount;
										}
										if((projectilePendingMask & 0x00000200u) != 0)
										{
											ReleaseProjectile(currentId + 9);
											--pendingCount;
										}
									}
									if((projectilePendingMask & 0x00000c00u) != 0)
									{
										if((projectilePendingMask & 0x00000400u) != 0)
										{
											ReleaseProjectile(currentId + 10);
											--pendingCount;
										}
										if((projectilePendingMask & 0x00000800u) != 0)
										{
											ReleaseProjectile(currentId + 11);
											--pendingCount;
										}
									}
								}
								if((projectilePendingMask & 0x0000f000u) != 0)
								{
									if((projectilePendingMask & 0x00003000u) != 0)
									{
										if((projectilePendingMask & 0x00001000u) != 0)
										{
											ReleaseProjectile(currentId + 12);
											--pendingCount;
										}
										if((projectilePendingMask & 0x00002000u) != 0)
										{
											ReleaseProjectile(currentId + 13);
											--pendingCount;
										}
									}
									if((projectilePendingMask & 0x0000c000u) != 0)
									{
										if((projectilePendingMask & 0x00004000u) != 0)
										{
											ReleaseProjectile(currentId + 14);
											--pendingCount;
										}
										if((projectilePendingMask & 0x00008000u) != 0)
										{
											ReleaseProjectile(currentId + 15);
											--pendingCount;
										}
									}
								}
							}
						}

						if((projectilePendingMask & 0xffff0000u) != 0)
						{
							if((projectilePendingMask & 0x00ff0000u) != 0)
							{
								if((projectilePendingMask & 0x000f0000u) != 0)
								{
									if((projectilePendingMask & 0x00030000u) != 0)
									{
										if((projectilePendingMask & 0x00010000u) != 0)
										{
											ReleaseProjectile(currentId + 16);
											--pendingCount;
										}
										if((projectilePendingMask & 0x00020000u) != 0)
										{
											ReleaseProjectile(currentId + 17);
											--pendingCount;
										}
									}
									if((projectilePendingMask & 0x000c0000u) != 0)
									{
										if((projectilePendingMask & 0x00040000u) != 0)
										{
											ReleaseProjectile(currentId + 18);
											--pendingCount;
										}
										if((projectilePendingMask & 0x00080000u) != 0)
										{
											ReleaseProjectile(currentId + 19);
											--pendingCount;
										}
									}
								}
								if((projectilePendingMask & 0x00f00000u) != 0)
								{
									if((projectilePendingMask & 0x00300000u) != 0)
									{
										if((projectilePendingMask & 0x00100000u) != 0)
										{
											ReleaseProjectile(currentId + 20);
											--pendingCount;
										}
										if((projectilePendingMask & 0x00200000u) != 0)
										{
											ReleaseProjectile(currentId + 21);
											--pendingCount;
										}
									}
									if((projectilePendingMask & 0x00c00000u) != 0)
									{
										if((projectilePendingMask & 0x00400000u) != 0)
										{
											ReleaseProjectile(currentId + 22);
											--pendingCount;
										}
										if((projectilePendingMask & 0x00800000u) != 0)
										{
											ReleaseProjectile(currentId + 23);
											--pendingCount;
										}
									}
								}
							}
							if((projectilePendingMask & 0xff000000u) != 0)
							{
								if((projectilePendingMask & 0x0f000000u) != 0)
								{
									if((projectilePendingMask & 0x03000000u) != 0)
									{
										if((projectilePendingMask & 0x01000000u) != 0)
										{
											ReleaseProjectile(currentId + 24);
											--pendingCount;
										}
										if((projectilePendingMask & 0x02000000u) != 0)
										{
											ReleaseProjectile(currentId + 25);
											--pendingCount;
										}
									}
									if((projectilePendingMask & 0x0c000000u) != 0)
									{
										if((projectilePendingMask & 0x04000000u) != 0)
										{
											ReleaseProjectile(currentId + 26);
											--pendingCount;
										}
										if((projectilePendingMask & 0x08000000u) != 0)
										{
											ReleaseProjectile(currentId + 27);
											--pendingCount;
										}
									}
								}
								if((projectilePendingMask & 0xf0000000u) != 0)
								{
									if((projectilePendingMask & 0x30000000u) != 0)
									{
										if((projectilePendingMask & 0x10000000u) != 0)
										{
											ReleaseProjectile(currentId + 28);
											--pendingCount;
										}
										if((projectilePendingMask & 0x20000000u) != 0)
										{
											ReleaseProjectile(currentId + 29);
											--pendingCount;
										}
									}
									if((projectilePendingMask & 0xc0000000u) != 0)
									{
										if((projectilePendingMask & 0x40000000u) != 0)
										{
											ReleaseProjectile(currentId + 30);
											--pendingCount;
										}
										if((projectilePendingMask & 0x80000000u) != 0)
										{
											ReleaseProjectile(currentId + 31);
											--pendingCount;
										}
									}
								}
							}
						}

						// The word is cleared after use, and the scan stops once the expected
						// count has been freed.
						_projectileReleaseBitmap[i] = 0;

						if(pendingCount <= 0)
						{
							break;
						}
					}
				}
			}
		}

		// Particle buffer cache
		private static ParticleSystem.Particle[]
			_particleBuffer = new ParticleSystem.Particle[1024];

		// Projectile extensions
		private class Projectile : global::Game.Weapon.Projectile
		{
			/// <summary>
			/// Selects which pending counter ScheduleProjectileRelease increments.
			/// </summary>
			public bool isSecondary;
			/// <summary>
			/// Static hit found by the raycast at shot time, used in OnProjectileExpired.
			/// </summary>
			public bool hasStaticHit;
			public Vector3 staticHitPoint;
			public Vector3 staticHitNormal;
		}

		/// <summary>
		/// One shared object that is overwritten on each damaging hit.
		/// </summary>
		protected HitDamageInfo damageInfo
		{
			get;
			set;
		}

		/// <summary>
		/// Called once from Awake; the causer is set to this weapon.
		/// </summary>
		protected virtual HitDamageInfo CreateDamageInfo()
		{
			return new HitDamageInfo() { causer = this };
		}

		/// <summary>
		/// Overrides the three accelerated-fire settings; a zero Acceleration is kept as is,
		/// because the fallback to _shotInterval happens only in Awake.
		/// </summary>
		public override void ApplyBalance(EquipBalance balance)
		{
			base.ApplyBalance(balance);

			_acceleratedFireRateShotInterval = (float)balance.Acceleration;
			_acceleratedFireRateActivateDelay = (float)balance.AccelerationDelay;
			_acceleratedFireRateDeactivateDelay = (float)balance.AccelerationDisableDelay;
		}
	}
}
