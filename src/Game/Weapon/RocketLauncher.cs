using System;
using Game.Common;
using Game.Damage;
using Game.Team;
using Game.Utils;
using UnityEngine;
using BattleMechs.Client.Message.balance;


namespace Game.Weapon
{
	/// <summary>
	/// Ракетомет.<br></br>
	/// Стреляет ракетами которые летят по профильной траектории (разгон-горизонтальный полёт-наведение).
	/// </summary>
	[AddComponentMenu("Game/Weapon/Rocket Launcher")]
	public class RocketLauncher : UpdatableShootingWeapon, ISplashWeapon
	{public RocketLauncher()
	{
		
	}
		#region Static and const data

		private const float CruiseHeightTestStep = 10f;

		#endregion

		#region Protected data


		/// <summary>
		/// Счётчик активных ракет.
		/// </summary>
		protected int _rocketCount;

		#endregion

		#region Private data

		/// <summary>
		/// Частицы ракет.
		/// </summary>
		UnityEngine.ParticleSystem.Particle[] _rocketParticles;

		/// <summary>
		/// Ракеты.
		/// </summary>
		Rocket[] _rockets;

		/// <summary>
		/// Счётчик свободных ракет.
		/// </summary>
		int _freeRocketCount;

		/// <summary>
		/// Список свободных ракет.
		/// </summary>
		int[] _freeRockets;

		#endregion

		#region Editor data

		/// <summary>
		/// Количество ракет в одном спреде.
		/// </summary>
		[SerializeField] int _numRocketsPerShot;

		/// <summary>
		/// Время ускорения в локальных координатах [секунды].
		/// </summary>
		[SerializeField] float _localAccelerationTime;

		/// <summary>
		/// Ускорение ракеты [метры/секунда каждую секунду].
		/// </summary>
		[SerializeField] float _rocketAcceleration;

		Transform _parent;

		/// <summary>
		/// Максимальная скорость ракеты [м/с].
		/// </summary>
		[SerializeField] float _projectileSpeed;

		/// <summary>
		/// Минимальная начальная скорость полета вверх [метры/секунда].
		/// </summary>
		[SerializeField] float _startSpeedMin;

		/// <summary>
		/// Разброс начальной скорости [метры/секунда].
		/// </summary>
		[SerializeField] float _startSpeedRange;
		
		/// <summary>
		/// Минимальный радиус для цели [метры].
		/// </summary>
		[SerializeField] float _minRange;

		/// <summary>
		/// Минимальный диаметр области вокруг цели.
		/// </summary>
		[SerializeField] float _minTargetAreaDiameter;

		/// <summary>
		/// Коэффициент диаметра области вокруг цели пропорциональный дистанции.
		/// </summary>
		[SerializeField] float _targetAreaDistanceFactor;

		/// <summary>
		/// Коэффициент сжатия области вдоль выстрела.
		/// </summary>
		[SerializeField] float _targetAreaStretch;

		/// <summary>
		/// Вертикальное смещение цели.
		/// </summary>
		[SerializeField] float _targetVertOffset;

		/// <summary>
		/// Постоянная составляющая коэффициента наведения ракеты на цель [в ед-х за секунду].
		/// </summary>
		[SerializeField] float _targetHomingConstFactor;

		/// <summary>
		/// Максимальная дистанция после которой наведение перестает увеличиваться [метры].
		/// </summary>
		[SerializeField] float _targetHomingMaxDistance;

		/// <summary>
		/// Коэффициент наведения ракеты на цель пропорциональный растоянию до цели после окончания маневра [в ед-х * за секунду * метры].
		/// </summary>
		[SerializeField] float _targetHomingDistanceFactor;

		bool _hasTargetHoming;

		/// <summary>
		/// Постоянная составляющая коэффициента коррекции траектории.
		/// </summary>
		[SerializeField] float _pathCorrectionConstFactor;

		/// <summary>
		/// Максимальная дистанция до цели после которой прекращаем коррекцию траектории [метры].
		/// </summary>
		[SerializeField] float _pathCorrectionMaxDistance;

		/// <summary>
		/// Минимальная дистанция до цели после которой предельное значение коэффициента увеличивается [метры].
		/// </summary>
		[SerializeField] float _pathCorrectionMinDistance;

		/// <summary>
		/// Коэффициент коррекции траектории пропорциональный расстоянию до цели [в ед-х * метры].
		/// </summary>
		[SerializeField] float _pathCorrectionDistanceFactor;

		/// <summary>
		/// Начальная сила горизонтального полёта ракеты.
		/// </summary>
		[SerializeField] float _startHorizForceMin;

		/// <summary>
		/// Разброс начальной силы горизонтального полета ракеты.
		/// </summary>
		[SerializeField] float _startHorizForceRange;

		/// <summary>
		/// Сила горизонтального полёта ракеты.
		/// </summary>
		[SerializeField] float _horizForceMin;

		/// <summary>
		/// Разброс силы горизонтального полета ракеты.
		/// </summary>
		[SerializeField] float _horizForceRange;

		/// <summary>
		/// Начальная сила вертикального маневра ракеты.
		/// </summary>
		[SerializeField] float _startVertForceMin;

		/// <summary>
		/// Разброс начальной силы вертикального маневра ракеты.
		/// </summary>
		[SerializeField] float _startVertForceRange;

		/// <summary>
		/// Масштаб начальной силы вертикального маневра ракеты.
		/// </summary>
		[SerializeField] float _startVertForceScale;

		/// <summary>
		/// Сила вертикального маневра.
		/// </summary>
		[SerializeField] float _vertForceMin;

		/// <summary>
		/// Разброс силы вертикального маневра.
		/// </summary>
		[SerializeField] float _vertForceRange;

		/// <summary>
		/// Масштаб силы вертикального маневра.
		/// </summary>
		[SerializeField] float _vertForceScale;

		/// <summary>
		/// Минимальное время первого горизонтального маневра.
		/// </summary>
		[SerializeField] float _horizForceStartIntervalMin;

		/// <summary>
		/// Разброс первого горизонтального маневра.
		/// </summary>
		[SerializeField] float _horizForceStartIntervalRange;

		/// <summary>
		/// Минимальное время горизонтального маневра.
		/// </summary>
		[SerializeField] float _horizForceIntervalMin;

		/// <summary>
		/// Разброс горизонтального маневра.
		/// </summary>
		[SerializeField] float _horizForceIntervalRange;

		/// <summary>
		/// Коэффициент коррекции времени между горизонтальными маневрами после первого.
		/// </summary>
		[SerializeField] float _horizForceSecondPhaseIntervalCorrection;

		/// <summary>
		/// Минимальное время до первого вертикального маневра.
		/// </summary>
		[SerializeField] float _vertForceStartIntervalMin;

		/// <summary>
		/// Разброс времени до первого вертикального маневра.
		/// </summary>
		[SerializeField] float _vertForceStartIntervalRange;

		/// <summary>
		/// Минимальный масштаб времени первого вертикального маневра от длины интервала до следующего горизонтального с кратностью.
		/// </summary>
		[SerializeField] float _vertForceStartIntervalScaleMin;

		/// <summary>
		/// Разброс масштаба времени первого вертикального маневра.
		/// </summary>
		[SerializeField] float _vertForceStartIntervalScaleRange;

		/// <summary>
		/// Смещение фазы первого вертикального маневра от длины интервала до следующего горизонтального.
		/// </summary>
		[SerializeField] float _vertForceStartPhaseOffset;

		/// <summary>
		/// Минимальное время вертикального маневра.
		/// </summary>
		[SerializeField] float _vertForceIntervalMin;

		/// <summary>
		/// Разброс времени вертикального маневра.
		/// </summary>
		[SerializeField] float _vertForceIntervalRange;

		/// <summary>
		/// Минимальное время вертикального маневра с кратностью.
		/// </summary>
		[SerializeField] float _vertForceIntervalScaleMin;

		/// <summary>
		/// Разброс времени вертикального маневра с кратностью.
		/// </summary>
		[SerializeField] float _vertForceIntervalScaleRange;

		/// <summary>
		/// Смещение фазы вертикального маневра от полуфазы горизонтального с кратностью.
		/// </summary>
		[SerializeField] float _vertForcePhaseOffset;

		/// <summary>
		/// Коэффициент смещения фазы вертикального маневра от половины длины интервала до следующего горизонтального с кратностью.
		/// </summary>
		[SerializeField] float _vertForcePhaseOffsetFactor;

		/// <summary>
		/// Коэффициент ослабления маневров при приближении к цели.
		/// </summary>
		[SerializeField] float _forceAttenuation;

		/// <summary>
		/// Минимальное расстояние до цели когда применяется вертикальная коррекция траектории ракеты [метры].
		/// </summary>
		[SerializeField] float _cruiseHeightMinDistanceToTarget;

		/// <summary>
		/// Максимальное расстояние до цели когда применяется вертикальная коррекция траектории ракеты [метры].
		/// </summary>
		[SerializeField] float _cruiseHeightMaxDistanceToTarget;

		/// <summary>
		/// Минимальная крейсерская высота ракеты [метры].
		/// </summary>
		[SerializeField] float _cruiseHeightMin;

		/// <summary>
		/// Разброс крейсерской высоты ракеты [метры].
		/// </summary>
		[SerializeField] float _cruiseHeightRange;

		/// <summary>
		/// Коэффициент коррекции вертикальной траектории ракеты.
		/// </summary>
		[SerializeField] float _cruiseHeightCorrectionFactor;

		/// <summary>
		/// Максимальное расстояние до цели на котором взрывается ракета [метры].
		/// </summary>
		[SerializeField] float _maxDetonateDistance;

		[SerializeField] float _selfDestructionDelay;

		/// <summary>
		/// Радиус поражения урона [метры].
		/// </summary>
		[SerializeField] float _damageRadius;

		/// <summary>
		/// Опускать точку цели на землю.
		/// </summary>
		[SerializeField] bool _isHitGround;

		/// <summary>
		/// Начальное максимальное время жизни единицы системы частиц ракет [секунды].
		/// </summary>
		float _rocketStartLifetime;

		/// <summary>
		/// Система частиц ракет.
		/// </summary>
		[SerializeField] UnityEngine.ParticleSystem _rocketEmitter;
		[SerializeField] bool _isAvoidObstacles;

		#endregion

		#region Private Fields

		Game.Damage.IDamageController _damageController;
		ITargetController _aimingBehaviour;
		int _randomSeedBase;
		LayerMask _obstaclesLayerMask;


		#endregion

		#region Function MonoBehaviour

		protected override void Awake()
		{
			base.Awake();

			_parent = transform.parent;

			// The pool starts with 4 slots and grows by 4 in ActivateRocket; the particle, rocket
			// and free-index arrays must stay the same length.
			_rocketParticles = new UnityEngine.ParticleSystem.Particle[4];
			SetupParticles(0);

			_rockets = new Rocket[4];

			_freeRocketCount = 4;
			_freeRockets = new int[4];
			// The free list is a stack, so popping from its end hands out slot 0 first.
			for (int i = 0; i < 4; ++i)
				_freeRockets[i] = 3 - i;

			// From here on _pathCorrectionMinDistance holds the span between the max and min
			// distances, used as the cap on distanceFactor in UpdateRocket. Example: max 100, min
			// 30 gives 70.
			_pathCorrectionMinDistance = _pathCorrectionMaxDistance - _pathCorrectionMinDistance;
			// Pre-divided so that _forceAttenuation * distanceFactor reaches the full configured
			// factor at zero distance. Example: 0.5 over 100 m gives 0.005 per metre, so at a cap
			// of 70 m the forces shrink by 35%.
			_forceAttenuation /= _pathCorrectionMaxDistance;

			// Homing is on only if the largest reachable homing factor, constant plus distance
			// part at its maximum, is above a small epsilon.
			_hasTargetHoming = 0.0001f < _targetHomingConstFactor + _targetHomingDistanceFactor * _targetHomingMaxDistance;

			// Stored squared from here on; UpdateRocket only tests it against 0.001, so a zero
			// setting turns the pass-through detonation off.
			_maxDetonateDistance *= _maxDetonateDistance;

			damageInfo = CreateDamageInfo();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// Stops as soon as every active rocket has been released, because DeactivateRocket
			// decrements _rocketCount.
			for (int i = 0; 0 < _rocketCount && i < _rockets.Length; ++i)
			{
				Rocket rocket = _rockets[i];
				if (0f != rocket.lifetime)
					DeactivateRocket(rocket);
			}

			_rocketParticles = null;
			_rockets = null;
			_rocketCount = 0;
			_freeRockets = null;

			_damageController = null;
			_aimingBehaviour = null;
		}

		#endregion

		public override void OnActorStart()
		{
			base.OnActorStart();

			_obstaclesLayerMask = (LayerMask)TeamLayerUtils.DefaultLayerMask;
			var teamMember = actor as ITeamMember;
			if (null != teamMember)
				_obstaclesLayerMask = (LayerMask)((int)_obstaclesLayerMask | TeamLayerUtils.GetTeamMask(teamMember.Team.index));

			_damageController = Iface.FindIface<Game.Damage.IDamageController>(actor);
			_aimingBehaviour = Iface.FindIface<ITargetController>(actor);
		}

		public override void OnActorActivate()
		{
			base.OnActorActivate();

			Game.Equipment.IEquipment equipment = Equipment;
			if (equipment != null)
			{
				int slotIndex = equipment.slotIndex;
				if (0 <= slotIndex)
					_randomSeedBase = slotIndex << 24;
			}
		}

		protected override void RemoveComponent()
		{
			_damageController = null;
			_aimingBehaviour = null;
			_randomSeedBase = 0;

			base.RemoveComponent();
		}

		#region ISplashWeapon implementation

		public float damageRadius { get { return _damageRadius; } }

		#endregion

		protected override void MakeShot()
		{
			Vector3 targetPosition = lastShotPosition;

			float distance = maxRange;
			Game.Damage.IDamageController targetDamageController = null;
			var target = _aimingBehaviour.target;
			if (null != target)
			{
				float targetDistance = _aimingBehaviour.distanceToTarget;
				if (targetDistance <= distance)
				{
					// Targets closer than _minRange are still aimed at _minRange, so a spread
					// never collapses onto the muzzle.
					distance = _minRange <= targetDistance ? targetDistance : _minRange;
					targetPosition.y = target.aimPoint.y + _targetVertOffset;

					if (_hasTargetHoming)
						targetDamageController = Iface.FindIface<Game.Damage.IDamageController>(target);
				}
				else target = null;
			}

			// Normalises the XZ part of the shot direction; a shot pointing straight up or down
			// gives a division by zero here.
			float invZ = 1f / Mathf.Sqrt(1f - lastShotDirection.y * lastShotDirection.y);
			Vector2 horizShotDirection = new Vector2(lastShotDirection.x * invZ, lastShotDirection.z * invZ);

			Vector3 maxRangePos = targetPosition;
			maxRangePos.x += horizShotDirection.x * maxRange;
			maxRangePos.z += horizShotDirection.y * maxRange;

			targetPosition.x += horizShotDirection.x * distance;
			targetPosition.z += horizShotDirection.y * distance;

			RaycastHit hit;
			// The ray is cast downward from the aim height up to 250 m; if nothing is hit, the aim
			// height is kept.
			if (_isHitGround && Physics.Raycast(targetPosition, Vector3.down, out hit, 250f, (int)_obstaclesLayerMask)) {
				targetPosition.y = hit.point.y;
			}

			float cruiseHeight = lastShotPosition.y;

			if (cruiseHeight < targetPosition.y)
				cruiseHeight = targetPosition.y;

			cruiseHeight += _cruiseHeightMin;

			// Starting one range below the cruise height, the horizontal ray is raised in 10 m
			// steps until it clears every obstacle within the shot distance, and the range is then
			// added back.
			if (_isAvoidObstacles)
			{
				Vector3 start = new Vector3(lastShotPosition.x, cruiseHeight - _cruiseHeightRange, lastShotPosition.z);
				Vector3 dir;
				if (null != target)
				{
					dir = target.aimPoint;
					dir.x -= start.x;
					dir.z -= start.z;
				}
				else
				{
					dir.x = horizShotDirection.x;
					dir.z = horizShotDirection.y;
				}
				dir.y = 0f;
				// This loop runs until a raycast misses, so geometry that reaches indefinitely
				// upward along the path would never let it end.
				while (Physics.Raycast(start, dir, distance, (int)_obstaclesLayerMask))
					start.y += CruiseHeightTestStep;
				cruiseHeight = start.y + _cruiseHeightRange;
			}

			DischargeRocket(targetDamageController, target, targetPosition, maxRangePos, horizShotDirection, cruiseHeight, distance);
		}

		void DischargeRocket(Game.Damage.IDamageController targetDamageController, IAimTarget target, Vector3 targetPosition, Vector3 maxRangePos, Vector2 horizShotDirection, float cruiseHeight, float distance)
		{
			//calculate a final target area diameter depending on the actual distance to target
			float targetAreaDiameter = _minTargetAreaDiameter + distance * _targetAreaDistanceFactor;

			//calculate the target area stretch factor
			float targetAreaStretch = targetAreaDiameter * _targetAreaStretch;

			// Bits 16..22 take the low 7 bits of the shot counter; each rocket then subtracts its
			// own number from the seed, so the rockets of a spread get consecutive distinct seeds.
			int shotRandomSeedBase = _randomSeedBase + (shotCounter & 0x007f) * (1 << 16) + _numRocketsPerShot;

			int rocketsLeft = _numRocketsPerShot;
			int serverShotTime = ServerShotTime();
			// The base shot is called before the rockets are emitted, and the server time is read
			// before it.
			base.MakeShot();

			//discharge a rocket
			do
			{
				int index;
				Rocket rocket = ActivateRocket((uint)(shotRandomSeedBase - rocketsLeft), out index);
				rocket.lifetime = _rocketStartLifetime;
				rocket.targetDistance = float.MaxValue;
				rocket.cruiseHeight = cruiseHeight;
				rocket.localPosition = transform.localPosition;
				rocket.target = target;
				rocket.maxRangePosition = maxRangePos;
				rocket.serverShotTime = serverShotTime;

				// If the target is destroyed, the rocket keeps flying to its last aim point.
				if (null != targetDamageController)
					targetDamageController.DestructedEvent += rocket.TargetDestructed;

				Rand rand = rocket.random;
				//init horizontal target position
				float spreadCoef1 = rand.floatValue;
				float targetAreaOffsetFactorZ = spreadCoef1 - 0.5f;
				float spreadCoef2 = rand.floatValue;
				// Lateral offset across the shot direction, in [-d/2, d/2]. Example: d = 10 gives
				// -5 to 5 m.
				float targetAreaOffsetFactorX = targetAreaDiameter * (spreadCoef2 - 0.5f);
				float targetAreaOffsetZ = targetAreaStretch * targetAreaOffsetFactorZ;

				// The longitudinal offset lies along horizShotDirection and the lateral offset
				// along its perpendicular (-y, x).
				rocket.targetPosition.x = targetPosition.x + horizShotDirection.x * targetAreaOffsetZ - horizShotDirection.y * targetAreaOffsetFactorX;
				rocket.targetPosition.y = targetPosition.y;
				rocket.targetPosition.z = targetPosition.z + horizShotDirection.y * targetAreaOffsetZ + horizShotDirection.x * targetAreaOffsetFactorX;

				//init horizontal force

				float horizForceInterval = _horizForceStartIntervalMin + _horizForceStartIntervalRange * spreadCoef2;
				// spreadCoef2 both sets the lateral offset and the first weave interval, so those
				// two are correlated, as are the uses of spreadCoef1.
				rocket.horizForceInterval = horizForceInterval;
				rocket.timeToChangeHorizForce = horizForceInterval;
				rocket.prevHorizForceIntervalCorrection = _horizForceSecondPhaseIntervalCorrection;

				//init vertical force
				float vertForceInterval = _vertForceStartIntervalMin + _vertForceStartIntervalRange * spreadCoef1;
				vertForceInterval += horizForceInterval * (_vertForceStartIntervalScaleMin + _vertForceStartIntervalScaleRange * spreadCoef1);
				vertForceInterval += rocket.horizForceInterval * _vertForceStartPhaseOffset;
				rocket.timeToChangeVertForce = vertForceInterval;

				Vector2 startForce;
				Vector2 force;

				startForce.x = _startHorizForceMin + _startHorizForceRange * spreadCoef1;
				startForce.y = _startVertForceMin + _startVertForceRange * spreadCoef2;

				force.x = _horizForceMin + _horizForceRange * spreadCoef1;
				force.y = _vertForceMin + _vertForceRange * spreadCoef2;

				// The main force takes the sign of the start force, so the first flip in
				// CalculateRocketForce always turns the weave the other way.
				if (startForce.x < 0f)
					force.x = -force.x;

				if (startForce.y < 0f)
					force.y = -force.y;

				startForce.y += startForce.x * _startVertForceScale;
				force.y += force.x * _vertForceScale;

				rocket.force = startForce;

				rocket.nextForce = force;

				//init start speed
				float startSpeed = _startSpeedMin + _startSpeedRange * spreadCoef2;

				rocket.startSpeed = startSpeed;

				//emit particle
				EmitParticle(ref _rocketParticles[index], lastShotDirection * startSpeed);
			}
			while (0 < --rocketsLeft);
		}

		void EmitParticle(ref UnityEngine.ParticleSystem.Particle rocketParticle, Vector3 velocity)
		{
			// Velocity is scaled by 0.001, which keeps the particle system from moving the rocket
			// visibly; UpdateRocket sets the real velocity later.
			rocketParticle.velocity = velocity * 0.001f;
			rocketParticle.position = lastShotPosition;
			rocketParticle.remainingLifetime = rocketParticle.startLifetime;

			//emit
			UnityEngine.ParticleSystem.EmitParams params_ = new UnityEngine.ParticleSystem.EmitParams();
			params_.velocity = velocity * 0.001f;
			params_.position = lastShotPosition;
			params_.startLifetime = rocketParticle.startLifetime;
			params_.randomSeed = rocketParticle.randomSeed;
			_rocketEmitter.Emit(params_, 1);
		}

		#region UpdatableShootingWeapon override

		public override void DoUpdate()
		{
			if (0 < _rocketCount)
				UpdateRockets();

			base.DoUpdate();
		}

		#endregion

		protected void UpdateRockets()
		{
			RaycastHit hit = new RaycastHit();

			// Live particles are read back each frame; the particle system, not _rocketCount,
			// decides which rockets are still iterated.
			int numParticles = _rocketEmitter.GetParticles(_rocketParticles);

			for (int i = 0; i < numParticles; )
			{
				// The low 10 bits of a particle's randomSeed hold its slot in _rockets, set in
				// ActivateRocket, so the pool can never exceed 1024 slots without corrupting this
				// lookup.
				Rocket rocket = _rockets[_rocketParticles[i].randomSeed & 0x3ff];

				if (!UpdateRocket(ref _rocketParticles[i], ref hit, rocket))
					_rocketParticles[i] = _rocketParticles[--numParticles];
				else ++i;
			}

			_rocketEmitter.SetParticles(_rocketParticles, numParticles);
		}

		/// <summary>
		/// Обновляет ракету.
		/// </summary>
		/// <returns>
		/// Возвращает <c>true</c> если ракета продолжает жить;
		/// в противном случае <c>false</c> если ракета должна быть уничтожена.
		/// </returns>
		/// <param name="rocketParticle">Ракета.</param>
		/// <param name="hit">Используется для временного хранения информации о попадании луча.</param>
		/// <param name="rocket">Динамические данные ракеты.</param>
		protected virtual bool UpdateRocket(ref UnityEngine.ParticleSystem.Particle rocketParticle, ref RaycastHit hit, Rocket rocket)
		{
			float remainingLifetime = rocketParticle.remainingLifetime;
			// dt is the lifetime consumed since the previous update, taken from the particle's own
			// countdown rather than the frame delta.
			float dt = rocket.lifetime - remainingLifetime;
			float lifetime = rocketParticle.startLifetime - remainingLifetime;

			//update speed
			float speed = rocket.startSpeed + _rocketAcceleration * lifetime;
			rocket.lifetime = remainingLifetime;

			if (_projectileSpeed < speed)
				speed = _projectileSpeed;

			// During the barrel phase the rocket follows the launcher's moving frame, through its
			// parent-local position, so it stays aligned with a turning mech.
			if (lifetime < _localAccelerationTime)
			{
				rocket.startVelocity = transform.forward * speed;

				rocketParticle.velocity = transform.forward * 0.001f;
				Vector3 lastPosition = rocketParticle.position;

				rocketParticle.position = _parent.TransformPoint(rocket.localPosition) + rocket.startVelocity * dt;
				rocket.localPosition += _parent.InverseTransformVector(rocket.startVelocity * dt);

				// The ray is twice the distance moved this frame so that fast rockets do not
				// tunnel through thin colliders.
				if (Physics.Raycast(lastPosition, transform.forward, out hit, speed * dt * 2f, (int)CollisionLayerMask))
				{
					Game.Damage.IHitable hitable = Iface.FindIface<Game.Damage.IHitable>(hit.collider.gameObject);

					// A hit on the shooter's own parts is ignored and the rocket continues.
					if (null != hitable && object.ReferenceEquals(hitable.owner, actor))
						return true;

					DetonateRocket(ref rocketParticle, rocket, ref hit);

					return false;
				}
			}
			else
			{
				// A speed below 1 marks a rocket that still has the scaled-down emit velocity; it
				// gets real speed along the barrel on its first free-flight frame.
				if (rocketParticle.velocity.magnitude < 1f)
					rocketParticle.velocity = transform.forward * speed;

				Vector3 lastPosition = rocketParticle.position;
				Vector3 velocity = rocketParticle.velocity;

				// Zero means guidance has ended after passing the target, and the rocket then
				// flies straight until it self-destructs.
				if (0f < rocket.targetDistance)
				{
					Vector3 targetPosition = rocket.targetPosition;

					//homing
					IAimTarget target = rocket.target;
					if (target as MonoBehaviour != null && target.canBeAimed() && _hasTargetHoming)
					{
						float homingFactor = _targetHomingConstFactor;
						float distanceFactor = _targetHomingMaxDistance - rocket.targetDistance;
						if (0f < distanceFactor)
							homingFactor += distanceFactor * _targetHomingDistanceFactor;
						homingFactor *= dt;
						// Homing eases toward the target by this fraction per frame; at 1 or more
						// it snaps onto the target.
						if (homingFactor < 1f)
						{
							Vector3 delta = target.aimPoint;
							delta.x -= targetPosition.x;
							delta.y -= targetPosition.y - _targetVertOffset;
							delta.z -= targetPosition.z;

							delta *= homingFactor;

							rocket.targetPosition = targetPosition = targetPosition + delta;
						}
						else
						{
							targetPosition = rocket.target.aimPoint;
							targetPosition.y += _targetVertOffset;
							rocket.targetPosition = targetPosition;
						}
					}

					//calculate distance
					Vector3 goalPosition = target as MonoBehaviour == null || _hasTargetHoming || _isHitGround ? targetPosition : target.aimPoint;
					Vector3 dir = goalPosition - lastPosition;
					float dirXZSqr = dir.x * dir.x + dir.z * dir.z;
					float targetDistance = Mathf.Sqrt(dirXZSqr + dir.y * dir.y);
					float targetDistanceXZ = Mathf.Sqrt(dirXZSqr);

					//rocket inertial flight
					if (0f < velocity.x * dir.x + velocity.z * dir.z)
					{
						rocket.targetDistance = targetDistance;

						Vector2 rocketForce = CalculateRocketForce(rocket, dt);

						float pathCorrectionFactor = _pathCorrectionConstFactor;
						rocket.forward = true;

						float distanceFactor = _pathCorrectionMaxDistance - targetDistanceXZ;
						if (0f < distanceFactor)
						{
							if (_pathCorrectionMinDistance < distanceFactor)
								distanceFactor = _pathCorrectionMinDistance;
							pathCorrectionFactor += distanceFactor * _pathCorrectionDistanceFactor;

							float attenuationFactor = _forceAttenuation * distanceFactor;
							rocketForce.x -= rocketForce.x * attenuationFactor;
							rocketForce.y -= rocketForce.y * attenuationFactor;
						}

						ApplyRocketForce(rocketForce, speed, ref velocity);

						if (_cruiseHeightMinDistanceToTarget < targetDistanceXZ && targetDistanceXZ < _cruiseHeightMaxDistanceToTarget)
							velocity.y += ((rocket.cruiseHeight - lastPosition.y) * speed - velocity.y) * _cruiseHeightCorrectionFactor * dt;

						pathCorrectionFactor *= dt;
						if (1f < pathCorrectionFactor)
							pathCorrectionFactor = 1f;

						float xzSpeedToDir = speed / targetDistance;
						velocity.x += (dir.x * xzSpeedToDir - velocity.x) * pathCorrectionFactor;
						velocity.y += (dir.y * xzSpeedToDir - velocity.y) * pathCorrectionFactor;
						velocity.z += (dir.z * xzSpeedToDir - velocity.z) * pathCorrectionFactor;

						// Every correction changes direction only; the speed is reset to the
						// current scalar speed.
						velocity *= speed / velocity.magnitude;
					}
					else //pass the target
					{
						// Steps back along the last movement by the ratio of the distances to
						// estimate where the rocket crossed the target.
						Vector3 targetPassedPosition = lastPosition - velocity * dt * (targetDistance / (rocket.targetDistance + targetDistance)); //interpolate the passing point

						// Tried only on the first frame of passing; forward is set back to true on
						// the next approaching frame.
						if (0.001f < _maxDetonateDistance && null != target as MonoBehaviour && rocket.forward)
						{
							rocket.forward = false;
							//calculate max ray-cast distance
							dir = target.aimPoint - targetPassedPosition;
							Collider[] resultColiders = Physics.OverlapSphere(targetPassedPosition, _damageRadius, (int)DamageLayerMask);
							if (resultColiders.Length > 0)
							{
								//call detonate
								hit.point = targetPassedPosition;
								hit.normal = -dir.normalized;
								DetonateRocket(ref rocketParticle, rocket, ref hit);
								return false;
							}
						}

						// A negative delay leaves the rocket flying to its normal lifetime instead
						// of a timed self-destruct.
						if (0f <= _selfDestructionDelay) {
							rocket.targetDistance = 0f;
							// The extra second matches the one added to the start lifetime; the
							// final second is the dead zone where the rocket detonates.
							rocketParticle.remainingLifetime = remainingLifetime = _selfDestructionDelay + 1f;
							rocket.lifetime = remainingLifetime;
						}

					}

					dir = rocket.maxRangePosition - lastPosition;
					// Without homing, a rocket that has passed the max-range point explodes there.
					if (!_hasTargetHoming && 0f > velocity.x * dir.x + velocity.z * dir.z)
					{
						hit.point = rocket.maxRangePosition;
						hit.normal = -dir.normalized;
						DetonateRocket(ref rocketParticle, rocket, ref hit);
						return false;
					}
				}

				//update the position and check the collision
				float deadLifetime = remainingLifetime - 1f;
				if (Physics.Raycast(lastPosition, velocity, out hit, speed * Mathf.Min(dt * 2f, deadLifetime), (int)CollisionLayerMask))
				{
					DetonateRocket(ref rocketParticle, rocket, ref hit);
					return false;
				}
				if (deadLifetime < dt)
				{
					hit.point = lastPosition + velocity * deadLifetime;
					hit.normal = Vector3.up;
					DetonateRocket(ref rocketParticle, rocket, ref hit);
					return false;
				}

				rocketParticle.velocity = velocity;
			}
			return true;
		}

		Vector2 CalculateRocketForce(Rocket rocket, float dt)
		{
			Vector2 rocketForce = rocket.force * dt;

			// Any overshoot past zero is credited back as a negative duration of the old force, so
			// the weave stays independent of frame rate.
			if (0f >= (rocket.timeToChangeHorizForce -= dt))
			{
				rocketForce.x += rocket.force.x * rocket.timeToChangeHorizForce;

				float horizForceInterval = _horizForceIntervalMin + _horizForceIntervalRange * rocket.random.floatValue;
				// Only the first interval after launch is corrected, weighted by the second-phase
				// factor; after that the correction is zero.
				horizForceInterval -= (horizForceInterval * 0.5f - rocket.horizForceInterval) * rocket.prevHorizForceIntervalCorrection;
				rocket.prevHorizForceIntervalCorrection = 0f;

				rocket.horizForceInterval = horizForceInterval;
				rocket.timeToChangeHorizForce = horizForceInterval;

				float force = -rocket.nextForce.x;
				rocket.nextForce.x = force;
				rocket.force.x = force;
			}

			if (0f >= (rocket.timeToChangeVertForce -= dt))
			{
				rocketForce.y += rocket.force.y * rocket.timeToChangeVertForce;

				float random = rocket.random.floatValue;

				float vertForceInterval = _vertForceIntervalMin + _vertForceIntervalRange * random;
				float horizInterval = rocket.horizForceInterval;
				vertForceInterval += horizInterval * (_vertForceIntervalScaleMin + _vertForceIntervalScaleRange * random);

				// The next vertical switch is phased against the time left until the next
				// horizontal switch.
				rocket.timeToChangeVertForce = (rocket.timeToChangeHorizForce + horizInterval * _vertForcePhaseOffset - horizInterval) * _vertForcePhaseOffsetFactor + vertForceInterval;

				float force = -rocket.nextForce.y;
				rocket.nextForce.y = force;
				rocket.force.y = force;
			}

			return rocketForce;
		}

		void ApplyRocketForce(Vector2 force, float rocketSpeed, ref Vector3 rocketVelocity)
		{
			float oldX = rocketVelocity.x;
			// Rotates the XZ velocity by a small angle of force.x radians, adding no speed in the
			// plane.
			rocketVelocity.x = oldX + force.x * rocketVelocity.z;
			rocketVelocity.y += force.y * rocketSpeed;
			rocketVelocity.z -= force.x * oldX;
		}

		protected virtual void ProcessHit(ref RaycastHit hit)
		{
			if (PrepareForHitEffect(hit.point))
			{
				HitEffect hitEffect = GetHitEffect(Game.Damage.HitType.General);
				if (null != hitEffect)
					hitEffect.Activate(hit.point, hit.normal);
			}

			Collider[] colliders = Physics.OverlapSphere(hit.point, _damageRadius, (int)DamageLayerMask);

			// A fresh id per blast makes sure an actor with several colliders in the sphere is
			// damaged only once.
			int damageProcessId = DamageController.GenDamageProcessId();
			_damageController.damageProcessId = damageProcessId;

			for (int i = 0, iend = colliders.Length; i < iend; ++i)
			{
				var col = colliders[i];

				Game.Damage.IHitable hitable = Iface.FindIface<Game.Damage.IHitable>(col.gameObject);
				if (null == hitable || hitable.owner == actor)
					continue;

				Game.Damage.IDamageController damageController = hitable.damageController;
				if (null != damageController && damageController.damageProcessId != damageProcessId)
				{
					damageController.damageProcessId = damageProcessId;

					damageInfo.damage = Damage;
					damageInfo.hitable = hitable;
					damageInfo.point = hit.point;
					damageInfo.distance = WeaponUtils.GetDamageDistanceSqrForClanQuest(this, hitable);

					damageController.AffectHp(damageInfo);
				}
			}
		}

		/// <summary>
		/// Активирует ракету.
		/// </summary>
		/// <returns>Ракета.</returns>
		/// <param name="randomSeed">Random seed.</param>
		/// <param name="index">Индекс.</param>
		protected Rocket ActivateRocket(uint randomSeed, out int index)
		{
			// When the free list is empty the pool grows by 4 and the new slots are pushed so the
			// lowest new index is handed out first.
			if (_freeRocketCount <= 0)
			{
				_freeRocketCount = 4;
				int start = _rocketParticles.Length;
				int end = start + 4;
				Array.Resize(ref _rocketParticles, end);
				SetupParticles(start);

				Array.Resize(ref _rockets, end);
				--end;
				for (int i = 0; i < 4; ++i)
					_freeRockets[i] = end - i;
			}

			index = _freeRockets[--_freeRocketCount];

			Rocket rocket = _rockets[index];
			if (null == rocket)
			{
				rocket = new Rocket();
				_rockets[index] = rocket;
			}

			Rand rand = rocket.random;
			rand.seed = randomSeed;

			// The upper 22 bits come from the rocket's random stream and the lower 10 bits store
			// the slot index, which UpdateRockets and DeactivateRocket read back with the 0x3ff
			// mask.
			_rocketParticles[index].randomSeed = (rand.uintValue & 0xfffffc00) | (uint)index;

			if (1 == ++_rocketCount)
				RequireUpdate();

			rocket.isSwarm = false;
			return rocket;
		}

		void DeactivateRocket(ref UnityEngine.ParticleSystem.Particle rocketParticle, Rocket rocket)
		{
			DeactivateRocket(rocket);

			int size = _freeRockets.Length;
			if (size <= _freeRocketCount)
				Array.Resize(ref _freeRockets, size + 4);

			// The slot returns to the free stack; zero remaining lifetime makes the particle
			// system remove the particle.
			_freeRockets[_freeRocketCount++] = (int)rocketParticle.randomSeed & 0x3ff;
			rocketParticle.remainingLifetime = 0f;
		}

		void DeactivateRocket(Rocket rocket)
		{
			rocket.lifetime = 0f;

			if (null != rocket.target)
			{
				Game.Damage.IDamageController damageController = Iface.FindIface<Game.Damage.IDamageController>(rocket.target);
				if (null != damageController)
					damageController.DestructedEvent -= rocket.TargetDestructed;
				rocket.target = null;
			}

			if (0 == --_rocketCount)
				UnrequireUpdate();
		}

		protected void DetonateRocket(ref UnityEngine.ParticleSystem.Particle rocketParticle, Rocket rocket, ref RaycastHit hit)
		{
			DeactivateRocket(ref rocketParticle, rocket);
			damageInfo.serverShotTime = rocket.serverShotTime;
			ProcessHit(ref hit);
		}

		void SetupParticles(int startIndex)
		{
			// One second beyond the emitter lifetime is reserved for the timed detonation at the
			// end of flight.
			_rocketStartLifetime = _rocketEmitter.startLifetime + 1f;
			for (int i = startIndex; i < _rocketParticles.Length; ++i)
				SetupParticle(ref _rocketParticles[i]);
		}

		void SetupParticle(ref UnityEngine.ParticleSystem.Particle particle)
		{
			particle.startColor = _rocketEmitter.startColor;
			particle.startLifetime = _rocketStartLifetime;
			particle.startSize = _rocketEmitter.startSize;
		}

		protected Game.Damage.HitDamageInfo damageInfo { get; set; }

		protected virtual Game.Damage.HitDamageInfo CreateDamageInfo() {
			return new Game.Damage.HitDamageInfo() { causer = this };
		}
		public override void ApplyBalance(EquipBalance balance)
		{
			base.ApplyBalance(balance);

			_damageRadius = balance.Aoe;
		}
	}

	/// <summary>
	/// Динамические данные ракеты.
	/// </summary>
	public class Rocket
	{
		/// <summary>
		/// Время жизни [секунды].
		/// </summary>
		public float lifetime;

		/// <summary>
		/// Скорость ракеты при запуске.
		/// </summary>
		public float startSpeed;

		/// <summary>
		/// Дистанция до цели [метры].
		/// </summary>
		public float targetDistance;

		/// <summary>
		/// Цель.
		/// </summary>
		public IAimTarget target;

		/// <summary>
		/// Позиция цели.
		/// </summary>
		public Vector3 targetPosition;

		/// <summary>
		/// Время до изменения горизонтальной силы.
		/// </summary>
		public float timeToChangeHorizForce;

		/// <summary>
		/// Интервал изменения горизонтальной силы.
		/// </summary>
		public float horizForceInterval;

		public float prevHorizForceIntervalCorrection;
		public float timeToChangeVertForce;

		/// <summary>
		/// Сила.
		/// </summary>
		public Vector2 force;

		/// <summary>
		/// Следующая сила.
		/// </summary>
		public Vector2 nextForce;

		/// <summary>
		/// Высота полета.
		/// </summary>
		public float cruiseHeight;

		/// <summary>
		/// Локальная позиция.
		/// </summary>
		public Vector3 localPosition;

		public Rand random;

		public Vector3 startVelocity;

		public bool isSwarm;

		public bool forward = true;

		public int serverShotTime;

		/// <summary>
		/// Дальность полета.
		/// </summary>
		public Vector3 maxRangePosition;

		/// <summary>
		/// Конструктор.
		/// </summary>
		public Rocket()
		{
			random = new Rand();
		}

		public void TargetDestructed(Game.Damage.IDamageController damageController, Game.Damage.DamageInfo damageInfo)
		{
			if (null != target)
				targetPosition = target.aimPoint;
			target = null;
		}
	}
}
