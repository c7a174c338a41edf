/*
 * Turns a transform toward an aim direction once per frame after animation, at limited yaw and
 * pitch speeds. The wanted direction is either its own direction or the currentDirection of a
 * master aiming controller, whose aiming state it mirrors. When the target controller reports a
 * target within _maxTargetDistance, that direction is bent toward it: either snapped onto it with
 * projectile lead or shifted by a parallax correction. CalculateAngle steps the yaw and pitch
 * angles, which are then built into rotation quaternions.
 */
using System;

using UnityEngine;

using Game.Common;
using Game.Actor;
using Game.AnimActor;
using Game.Weapon;

namespace Game.Weapon
{
	[AddComponentMenu("Game/Weapon/Turret")]
	public class Turret : BehaviourActorComponent, IAimingController, IAimingControllerDependent, ITargetControllerDependent, IProjectileSpeedDependent, IAnimDependantUpdate, IInitialSetup
	{
		/// <summary>
		/// Squared vertical gap between the wanted and target directions below which the pitch
		/// snaps onto the target.
		/// </summary>
		public float vertAutoAimingTreshold;
		/// <summary>
		/// Serialized as a margin; Awake replaces it with 1 minus that value, which is then
		/// compared with a dot product of directions.
		/// </summary>
		public float horizAutoAimingTreshold;
		public float centeringFactor;

		/// <summary>
		/// Local axis of the model that should point along the aim; _orientation maps it onto
		/// forward before yaw and pitch are applied.
		/// </summary>
		public UnityEngine.Vector3 orientationVector = UnityEngine.Vector3.forward;

		protected bool _needUpdate;

		#region IAimingController
		private Vector3 _direction;
		private IAimingController _masterAimingController;

		private ITargetController _targetController;
		private bool _hasTarget;
		[SerializeField]
		private float _maxTargetDistance;

		private Transform _transform;

		[SerializeField]
		private float _projectileSpeed;
		/// <summary>
		/// Zero for a nonpositive speed, which removes lead in the target controller.
		/// </summary>
		private float _invProjectileSpeed;

		/// <summary>
		/// Rotation speeds are serialized in degrees per second and converted to radians in Awake;
		/// the public properties convert them back.
		/// </summary>
		[SerializeField]
		private float _horizRotationSpeed;
		private float _currentHorizAngle;

		[SerializeField]
		private float _vertRotationSpeed;
		private float _currentVertAngle;

		/// <summary>
		/// Direction the turret actually faces: sin and cos of the current yaw in x and z, and
		/// minus the sine of the pitch in y.
		/// </summary>
		private Vector3 _currentDirection;

		private float _horizCentering;
		private float _vertCentering;

		private Quaternion _orientation;

		private bool _isAiming;
		private bool enableRotation = true;
		private bool enableAimTarget = true;
		#endregion

		public Turret() { }

		#region IAimingController
		public float horizRotationSpeed
		{
			get { return _horizRotationSpeed * Mathf.Rad2Deg; }
			set { _horizRotationSpeed = value * Mathf.Deg2Rad; }
		}

		public float vertRotationSpeed
		{
			get { return _vertRotationSpeed * Mathf.Rad2Deg; }
			set { _vertRotationSpeed = value * Mathf.Deg2Rad; }
		}

		public Vector3 direction
		{
			get { return _direction; }
			set { _direction = value; }
		}

		public Vector3 currentDirection { get { return _currentDirection; } }

		public bool isAiming
		{
			get { return _isAiming; }
			set
			{
				if (value)
				{
					if (!_isAiming)
					{
						StartAiming();
					}
				}
				else if (_isAiming)
				{
					StopAiming();
				}
			}
		}

		public event Action<bool, IActor> AimingStateChangedEvent;
		public bool isAimed { get { return true; } }

		/// <summary>
		/// Seeds _currentDirection from the present rotation; updates are enabled here only when
		/// the actor is Active, and otherwise OnActorActivate enables them.
		/// </summary>
		private void StartAiming()
		{
			_isAiming = true;
			_currentDirection = _transform.rotation * orientationVector;
			if (actor.actorState == ActorState.Active)
			{
				_needUpdate = true;
			}
			if (AimingStateChangedEvent != null)
			{
				AimingStateChangedEvent(true, actor);
			}
		}

		private void StopAiming()
		{
			_isAiming = false;
			_needUpdate = false;
			if (AimingStateChangedEvent != null)
			{
				AimingStateChangedEvent(false, actor);
			}
		}

		public float projectileSpeed
		{
			get { return _projectileSpeed; }
			set
			{
				_projectileSpeed = value;
				if (0f < _projectileSpeed)
				{
					_invProjectileSpeed = 1f / value;
				}
				else
				{
					_invProjectileSpeed = 0f;
				}
			}
		}

		/// <summary>
		/// Changing the master stops aiming for the old master and copies the new master's aiming
		/// state; assigning the turret itself clears the master.
		/// </summary>
		public IAimingController aimingController
		{
			get { return _masterAimingController; }
			set
			{
				if (value != _masterAimingController)
				{
					if (_masterAimingController != null)
					{
						_masterAimingController.AimingStateChangedEvent -= MasterAimingStateChanged;
						MasterAimingStateChanged(false, null);
					}
					if (value != null && !ReferenceEquals(value, this))
					{
						value.AimingStateChangedEvent += MasterAimingStateChanged;
						MasterAimingStateChanged(value.isAiming, null);
						_masterAimingController = value;
					}
					else
					{
						_masterAimingController = null;
					}
				}
			}
		}

		private void MasterAimingStateChanged(bool state, IActor actor)
		{
			isAiming = state;
		}

		/// <summary>
		/// The old controller's target is reported as lost only if it had one, and the new
		/// controller's current target is adopted at once.
		/// </summary>
		public ITargetController targetController
		{
			get { return _targetController; }
			set
			{
				if (_targetController != value)
				{
					if (_targetController != null)
					{
						_targetController.TargetChangedEvent -= OnTargetChanged;
						if (_targetController.target != null)
						{
							OnTargetChanged(null);
						}
					}
					_targetController = value;
					if (value != null)
					{
						value.TargetChangedEvent += OnTargetChanged;
						var target = value.target;
						if (target != null)
						{
							OnTargetChanged(target);
						}
					}
				}
			}
		}

		private void OnTargetChanged(IAimTarget target)
		{
			_hasTarget = !(target == null);
		}
		#endregion

		protected virtual void Awake()
		{
			_transform = transform;
			_orientation = Quaternion.Inverse(Quaternion.LookRotation(orientationVector));
			_direction = _transform.forward;
			horizAutoAimingTreshold = 1f - horizAutoAimingTreshold;
			// A serialized speed of 0 is mapped to 0 by the projectileSpeed setter.
			projectileSpeed = _projectileSpeed;
			_horizRotationSpeed *= Mathf.Deg2Rad;
			_vertRotationSpeed *= Mathf.Deg2Rad;
		}

		/// <summary>
		/// Joins the animation-dependent queue only when the root has a Mech and an
		/// AnimationController is found.
		/// </summary>
		protected override void AddComponent(IActor actor)
		{
			base.AddComponent(actor);
			Mech mech = actor.root.GetComponent<Mech>();
			if (mech != null)
			{
				AnimationController animController = Iface.FindIface<AnimationController>(actor);
				if (animController != null)
				{
					animController.AddToAnimDependentQueue(this);
				}
			}
		}

		protected override void RemoveComponent()
		{
			if (actor.actorState == ActorState.Active)
			{
				OnActorDeactivate();
			}
			targetController = null;

			Mech mech = actor.root.GetComponent<Mech>();
			if (mech != null)
			{
				AnimationController animController = Iface.FindIface<AnimationController>(actor);
				if (animController != null)
				{
					animController.RemoveFromAnimDependentQueue(this);
				}
			}

			base.RemoveComponent();
		}

		public override void OnActorStart()
		{
			if (targetController == null)
			{
				// Only one target controller on actor. Otherwise some of derived classes need to override this method and ensure valid setup
				targetController = Iface.FindIface<ITargetController>(actor);
			}
			if (targetController != null)
			{
				// Offset from this turret to the target controller's origin in the turret's
				// unrotated local frame; x and y feed the horizontal and vertical parallax.
				Vector3 v = Quaternion.Inverse(_transform.rotation * _orientation) * (targetController.originPosition - _transform.position);
				_horizCentering = v.x * centeringFactor;
				_vertCentering = v.y * centeringFactor;
			}
		}

		public override void OnActorActivate()
		{
			direction = _transform.forward;
			if (_isAiming)
			{
				_needUpdate = true;
			}
		}

		public override void OnActorDeactivate()
		{
			_needUpdate = false;
		}

		public virtual void AfterAnimatorUpdate()
		{
			if (!_needUpdate || !enableRotation)
			{
				return;
			}

			var direction = _masterAimingController == null ?
				_direction :
				_masterAimingController.currentDirection;

			if (_hasTarget && enableAimTarget)
			{
				Vector3 srcDirectionToTarget;
				float distanceToTarget;
				// A threshold below 0.99999 selects the lead-adjusted target direction; otherwise
				// the plain one is used.
				if (horizAutoAimingTreshold < 0.99999f)
				{
					distanceToTarget = targetController.CalculateTargetParameters(_invProjectileSpeed, out srcDirectionToTarget);
				}
				else
				{
					distanceToTarget = targetController.GetBaseTargetParameters(out srcDirectionToTarget);
				}
				if (distanceToTarget <= _maxTargetDistance)
				{
					// If the vertical gap is small, the pitch is taken from the target and x and z
					// are rescaled so the vector stays unit length; directionYSqr stays
					// float.MinValue to mark that no snap happened.
					float deltaY = srcDirectionToTarget.y - direction.y;
					float directionYSqr = float.MinValue;
					if (deltaY * deltaY < vertAutoAimingTreshold)
					{
						directionYSqr = srcDirectionToTarget.y * srcDirectionToTarget.y;
						float factor = Mathf.Sqrt((1f - directionYSqr) / (direction.x * direction.x + direction.z * direction.z));
						direction.x *= factor;
						direction.y = srcDirectionToTarget.y;
						direction.z *= factor;
					}
					// With equal y components this is the full dot product; above the horizontal
					// threshold the aim locks onto the lead point measured from the turret's own
					// position.
					float dot = srcDirectionToTarget.x * direction.x + directionYSqr + srcDirectionToTarget.z * direction.z;
					if (directionYSqr > float.MinValue && horizAutoAimingTreshold < dot)
					{
						distanceToTarget = targetController.CalculateTargetParameters(_invProjectileSpeed, transform.position, out direction);
					}
					else
					{
						// Otherwise a small rotation corrects for the origin offset and shrinks
						// with distance. Example: _horizCentering 0.5 at distance 10 gives 0.05,
						// about 0.05 radians of yaw, and y rises by _vertCentering / 10.
						float invDistanceToTarget = 1f / distanceToTarget;
						float horizCenteringFuckingFactor = _horizCentering * invDistanceToTarget;
						float dirX = direction.x;
						direction.x += direction.z * horizCenteringFuckingFactor;
						direction.y += _vertCentering * invDistanceToTarget;
						direction.z -= dirX * horizCenteringFuckingFactor;
					}

				}
			}
			float deltaTime = Time.deltaTime;
			Quaternion yawRotation;

			// Speeds at or below 1e-6 leave that axis unrotated. The quaternion (0, sin, 0, cos)
			// of half the yaw turns about Y, and 2 sin cos and 2 cos² - 1 give the full yaw's sine
			// and cosine.
			if (1e-6f < _horizRotationSpeed)
			{
				_currentHorizAngle = CalculateAngle(Mathf.Atan2(direction.x, direction.z), _horizRotationSpeed * deltaTime, _currentHorizAngle);
				float tan = _currentHorizAngle * 0.5f;
				float sinTan = Mathf.Sin(tan);
				float cosTan = Mathf.Cos(tan);
				_currentDirection.x = 2f * sinTan * cosTan;
				_currentDirection.z = 2f * cosTan * cosTan - 1f;
				yawRotation = new Quaternion(0f, sinTan, 0f, cosTan);
			}
			else
			{
				yawRotation = Quaternion.identity;
			}

			if (1e-6f < _vertRotationSpeed)
			{
				float sourceAngle;
				// Values of y at or beyond ±1 are clamped to straight down or up so Asin stays in
				// its domain; pitch is measured positive downward.
				if (direction.y <= -1f)
				{
					sourceAngle = Mathf.PI * 0.5f;
				}
				else if (1f <= direction.y)
				{
					sourceAngle = -Mathf.PI * 0.5f;
				}
				else
				{
					sourceAngle = Mathf.Asin(-direction.y);
				}

				_currentVertAngle = CalculateAngle(sourceAngle, _vertRotationSpeed * deltaTime, _currentVertAngle);
				float tan = _currentVertAngle * 0.5f;
				float sinTan = Mathf.Sin(tan);
				float cosTan = Mathf.Cos(tan);
				_currentDirection.y = -2f * sinTan * cosTan;
				yawRotation *= new Quaternion(sinTan, 0f, 0f, cosTan);
			}
			// Yaw is applied after pitch, and both after _orientation, which first brings
			// orientationVector onto forward.
			_transform.rotation = yawRotation * _orientation;
		}

		/// <summary>
		/// Steps currentAngle toward targetAngle by at most rotationDelta, taking the short way
		/// across the ±π seam, and returns targetAngle once it is in reach. Example: from 3.0
		/// toward -3.0 the bias is -6.0, so the angle turns +0.1 to 3.1; at 3.2 the gap is about
		/// 0.083, under 0.1, so it snaps to -3.0.
		/// </summary>
		private static float CalculateAngle(float targetAngle, float rotationDelta, float currentAngle)
		{
			float bias = targetAngle - currentAngle;
			if (bias < -Mathf.PI)
			{
				if (rotationDelta < bias + (2f * Mathf.PI))
				{
					return currentAngle + rotationDelta;
				}
			}
			else if (Mathf.PI < bias)
			{
				if (rotationDelta < (2f * Mathf.PI) - bias)
				{
					return currentAngle - rotationDelta;
				}
			}
			else if (bias < 0f)
			{
				if (bias + rotationDelta < 0f)
				{
					return currentAngle - rotationDelta;
				}
				else return targetAngle;
			}
			else if (rotationDelta < bias)
			{
				return currentAngle + rotationDelta;
			}
			return targetAngle;
		}

		#region IInitialSetup
		public void InitialSetup()
		{
		}
		#endregion

		public void SetRotationEnabled(bool state)
		{
			enableRotation = state;
			UpdateCurrentState();
		}

		public void SetAimTargetEnabled(bool state)
		{
			enableAimTarget = state;
		}

		/// <summary>
		/// Resyncs orientation, directions, parallax terms and the stored yaw and pitch from the
		/// present pose, so rotation resumes from there instead of jumping.
		/// </summary>
		public void UpdateCurrentState()
		{
			_orientation = Quaternion.Inverse(Quaternion.LookRotation(orientationVector));
			_direction = _transform.forward;
			_currentDirection = _transform.rotation * orientationVector;
			if (targetController != null)
			{
				Vector3 v = Quaternion.Inverse(_transform.rotation * _orientation) * (targetController.originPosition - _transform.position);
				_horizCentering = v.x * centeringFactor;
				_vertCentering = v.y * centeringFactor;
			}
			_currentHorizAngle = Mathf.Atan2(_direction.x, _direction.z);
			float sourceAngle;
			if (_direction.y <= -1f)
			{
				sourceAngle = Mathf.PI * 0.5f;
			}
			else if (1f <= _direction.y)
			{
				sourceAngle = -Mathf.PI * 0.5f;
			}
			else
			{
				sourceAngle = Mathf.Asin(-_direction.y);
			}
			_currentVertAngle = sourceAngle;
		}
	}
}
