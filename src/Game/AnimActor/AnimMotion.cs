/*
 * Drives an actor's locomotion through Animator parameters. Move and the moveDirection and
 * speedFactor setters store a target direction and a scaled target speed. DoUpdate then eases a
 * local move vector toward that target each frame and writes it out as the "speed" and
 * "localAngleY" parameters. Facing changes go through RotateTo to
 * AnimationController.MatchRootDirection, but only when the base-layer state tag allows it;
 * otherwise a one-shot tag handler waits. A shared bit mask of moving, strafing, ability and
 * in-air flags decides which direction is followed. AddComponent and OnActorStart must run before
 * Move, because SetSpeedFactor and RotateTo use the stats component and controller they fetch.
 */
using UnityEngine;
using Game.Actor;
using Game.Actor.Components;
using Game.Common;
using Game.Utils;

namespace Game.AnimActor
{
	public class AnimMotion : ActorComponent, IMotion, IUpdatable
	{
		/// <summary>
		/// The constructor copies these values into fields, so editing a Config later does not
		/// affect an existing instance.
		/// </summary>
		[System.Serializable]
		public class Config
		{
			public bool isStrafing;
			public bool isFourSidesMovementEnabled;
			public bool stopRotateOnStopMove;
			[Range(0f, 2f)]
			public float speedScale = 1f;
			public float rotateSpeed = 250f;
			public float minRotateDuration = 0.2f;
		}

		/// <summary>
		/// A dot product of two directions at or above this value counts as "no change", so small
		/// jitter in input does not restart a turn.
		/// </summary>
		private const float DirectionDeltaThreshold = 0.99925f;
		/// <summary>
		/// Used only in four-sides mode: a dot product between -0.54 and 0.54 against the current
		/// forward marks the target as mostly sideways.
		/// </summary>
		private const float RotateDirectionThreshold = 0.54f;

		/// <summary>
		/// Parameter and tag hashes are computed once so per-frame animator calls avoid string
		/// hashing.
		/// </summary>
		private static int _speedParamID = Animator.StringToHash("speed");
		private static int _localAngleYParamID = Animator.StringToHash("localAngleY");
		private static int _motionTagID = Animator.StringToHash("motion");
		private static int _inAirTag = Animator.StringToHash("InTheAir");
		private static int _abilityId = Animator.StringToHash("ability");
		private static int _inAirId = Animator.StringToHash("inAir");

		/// <summary>
		/// Bit flags combined in stateMask; several can be set at once.
		/// </summary>
		protected class State
		{
			public const int Moving			= 0x1;
			public const int Strafing		= 0x2;
			public const int Ability		= 0x4;
			public const int InAir			= 0x8;
		}

		/// <summary>
		/// Raised with true when SetSpeedFactor starts movement and with false from StopMove,
		/// passing the owning actor.
		/// </summary>
		public event System.Action<bool, IActor> MotionStateChangedEvent;

		/// <summary>
		/// Seconds of turn per unit of (1 - dot), for example rotateSpeed 250 gives 90 / 250 =
		/// 0.36.
		/// </summary>
		private float _rotateSpeedFactor;
		private float _minRotateDuration;

		/// <summary>
		/// The requested speed times speedScale times the mech's Speed stat, clamped to
		/// _speedFactorMax; _currentSpeedFactor is its damped value.
		/// </summary>
		private float _targetSpeedFactor;
		private float _currentSpeedFactor;
		private float _damping;
		private float _regularDamping = 3f;
		private float _stopDamping = 3f;
		private float _speedFactor;
		/// <summary>
		/// While idle, requests at or below this are ignored; while moving, requests below it
		/// switch to _stopDamping and let DoUpdate stop the motion.
		/// </summary>
		private float _speedFactorMin = 0.05f;
		private float _speedFactorMax = 2f;
		private float _speedScale;

		/// <summary>
		/// The root's XZ forward, refreshed each DoUpdate and used by RotateTo as the current
		/// facing.
		/// </summary>
		private Vector2 _forward;
		private Vector2 _moveDirection;
		private Vector2 _localMoveDirection;
		/// <summary>
		/// Damped local velocity: its length becomes the speed parameter and its angle becomes
		/// localAngleY.
		/// </summary>
		private Vector2 _currentLocalMoveDirection;
		private Vector2 _strafeLookDirection;
		private AnimationController _animController;
		private Animator _animator;

		private bool _stopRotationOnStopMove;
		private bool _fourSidesMovementEnabled;

		private MechStatsComponent _mechStatsComponent;

		public AnimMotion(Config config)
		{
			_speedScale = config.speedScale;
			_rotateSpeedFactor = 90f / config.rotateSpeed;
			_minRotateDuration = config.minRotateDuration;
			isStrafing = config.isStrafing;
			_fourSidesMovementEnabled = config.isFourSidesMovementEnabled;
			_stopRotationOnStopMove = config.stopRotateOnStopMove;
			directionLocked = false;
		}

		#region IMotion support

		public bool directionLocked { get; set; }

		public bool isMoving
		{
			get { return (stateMask & State.Moving) != 0; }
		}

		public void Move(Vector3 direction, float speedFactor)
		{
			Move(direction, speedFactor, _regularDamping);
		}

		public void Move(Vector3 direction, float speedFactor, float damping)
		{
			// The direction is stored before the speed so that a movement start in SetSpeedFactor
			// turns toward the new direction.
			moveDirection = direction;
			SetSpeedFactor(speedFactor, damping);
		}

		public Vector3 moveDirection
		{
			get { return new Vector3(_moveDirection.x, 0f, _moveDirection.y); }
			set
			{
				// The new direction is ignored while directionLocked or when its dot product with
				// the stored one is at or above DirectionDeltaThreshold.
				float deltaThreshold = value.x * _moveDirection.x + value.z * _moveDirection.y;
				if (deltaThreshold < DirectionDeltaThreshold && directionLocked == false)
				{
					_moveDirection.x = value.x;
					_moveDirection.y = value.z;

					// The turn starts at once only when the in-air flag and the "InTheAir" state
					// agree, or when moving without strafing or ability in a "motion" state;
					// otherwise a later start, strafe change or tag handler applies the stored
					// direction.
					bool _inAir = (stateMask & State.InAir) != 0 && AnimationStateInAir;
					bool _inMotion = ((stateMask&(State.Moving | State.Strafing | State.Ability)) == State.Moving &&
						animationStateIsMotion);
					if (_inAir || _inMotion)
						RotateTo(_moveDirection);
				}
			}
		}

		public float speedFactor
		{
			get { return _speedFactor; }
			set { SetSpeedFactor(value, _regularDamping); }
		}

		/// <summary>
		/// When idle, a request above the minimum starts movement: it joins the update queue, turns
		/// toward the strafe look or move direction (or defers the turn to a tag handler), sets
		/// Moving and raises the event. Example target: speedFactor 1, speedScale 1.5, Speed stat
		/// 1.6 gives 2.4, clamped to 2.
		/// </summary>
		public virtual void SetSpeedFactor(float speedFactor, float damping)
		{
			if (isMoving == false)
			{
				if (speedFactor <= _speedFactorMin)
					return;

				_damping = damping;

				if ((stateMask&State.Moving) == 0)
					UpdateQueue.AddToUpdateQueue(this);

				if (isStrafing)
				{
					RotateTo(_strafeLookDirection);
				}
				else if (animationStateIsMotion)
				{
					RotateTo(_moveDirection);
				}
				else
				{
					// This handler is removed by CheckBaseLayerStateChangeTag, StartStrafing or
					// StopMove.
					_animController.BaseLayerStateTagChangeEvent += CheckBaseLayerStateChangeTag;
				}

				stateMask |= State.Moving;

				if (MotionStateChangedEvent != null)
					MotionStateChangedEvent(true, actor);
			}
			else
				_damping =	(speedFactor < _speedFactorMin) ? _stopDamping : damping;

			_speedFactor = speedFactor;
			_targetSpeedFactor = speedFactor * _speedScale * _mechStatsComponent.Stats.Speed;
			if (_targetSpeedFactor > _speedFactorMax)
				_targetSpeedFactor = _speedFactorMax;
		}

		public float currentSpeedFactor
		{
			get { return _currentSpeedFactor; }
		}

		public float speedScale
		{
			get { return _speedScale; }
			set
			{
				_speedScale = value;
				// Recomputes the target from the stored speed; while idle with a speed at or below
				// the minimum, SetSpeedFactor returns before doing so.
				SetSpeedFactor(_speedFactor, _damping);
			}
		}

		public float speedFactorMax
		{
			get { return _speedFactorMax; }
		}

		public Vector3 deltaPosition
		{
			get { return _animator.deltaPosition; }
		}

		/// <summary>
		/// Zeroes every speed value and the animator speed parameter at once instead of waiting for
		/// damping.
		/// </summary>
		protected virtual void StopMove()
		{
			stateMask &= ~State.Moving;

			_speedFactor =
			_targetSpeedFactor =
			_currentSpeedFactor = 0f;

			_animator.SetFloat(_speedParamID, 0f);

			// The tag handler is only subscribed on the non-strafing path; removing a handler that
			// is not subscribed does nothing.
			if (isStrafing == false)
				_animController.BaseLayerStateTagChangeEvent -= CheckBaseLayerStateChangeTag;

			// Stops a turn that is in progress instead of letting it finish.
			if (_stopRotationOnStopMove)
				_animController.InterruptMatchRootTarget(false);

			if (MotionStateChangedEvent != null)
				MotionStateChangedEvent(false, actor);
		}

		#endregion

		#region STRAFE

		public bool isStrafing
		{
			set
			{
				// The strafe change runs only when the flag actually changes.
				if (value)
				{
					if((stateMask&State.Strafing) == 0)
						StartStrafing();
				}
				else
				{
					if((stateMask&State.Strafing) != 0)
						StopStrafing();
				}
			}

			get { return (stateMask&State.Strafing) != 0; }
		}

		public Vector2 strafeLookDirection
		{
			set
			{
				// A turn toward the look direction starts only while both moving and strafing;
				// otherwise the value is just stored for StartStrafing or SetSpeedFactor.
				if (Vector2.Dot(value, _strafeLookDirection) < DirectionDeltaThreshold)
				{
					_strafeLookDirection = value;
					if((stateMask&(State.Moving|State.Strafing)) == (State.Moving|State.Strafing))
						RotateTo(_strafeLookDirection);
				}
			}

			get { return _strafeLookDirection; }

		}
		#endregion

		#region ROTATION

		/// <summary>
		/// Once strafing, the look direction wins, so a pending wait for the "motion" tag is
		/// dropped.
		/// </summary>
		private void StartStrafing()
		{
			stateMask |= State.Strafing;
			if (isMoving)
			{
				RotateTo(_strafeLookDirection);
				_animController.BaseLayerStateTagChangeEvent -= CheckBaseLayerStateChangeTag;
			}
		}

		private void StopStrafing()
		{
			stateMask &= ~State.Strafing;
			if (isMoving)
				RotateTo(_moveDirection);
		}

		/// <summary>
		/// Unlike the moveDirection setter, this ignores directionLocked and the animator state,
		/// but a direction close to the stored one still does nothing.
		/// </summary>
		public void RotateTo(Vector3 direction)
		{
			float deltaThreshold = direction.x * _moveDirection.x + direction.z * _moveDirection.y;
			if (deltaThreshold < DirectionDeltaThreshold)
			{
				_moveDirection.x = direction.x;
				_moveDirection.y = direction.z;

				RotateTo(_moveDirection);
			}
		}

		/// <summary>
		/// Turn time is (1 - dot) * _rotateSpeedFactor with a floor of _minRotateDuration; with
		/// factor 0.36, dot 0 gives 0.36 s and dot 0.9 gives 0.036, raised to 0.2. No turn is
		/// requested when the facing already matches.
		/// </summary>
		private void RotateTo(Vector2 targetDir)
		{
			float dotProduct = Vector2.Dot(_forward, targetDir);
			Vector2 mod_targetDir = targetDir;
			if (_fourSidesMovementEnabled)
			{
				// In four-sides mode a mostly sideways target is remapped with Math.Rotate by the
				// sign of x, and a target still mostly behind is negated, so the body turns to the
				// nearest of four sides.
				if (dotProduct < RotateDirectionThreshold && dotProduct > -RotateDirectionThreshold)
				{
					mod_targetDir = Math.Rotate(targetDir, new Vector2(targetDir.x > 0f ? 1f : -1f, 0f));
					dotProduct = Vector2.Dot(_forward, mod_targetDir);
				}

				if (dotProduct < -RotateDirectionThreshold)
				{
					mod_targetDir = -mod_targetDir;
					dotProduct = Vector2.Dot(_forward, mod_targetDir);
				}
			}

			if (dotProduct < DirectionDeltaThreshold)
			{
				float t = (1f - dotProduct) * _rotateSpeedFactor;
				if (t < _minRotateDuration)
					t = _minRotateDuration;

				_animController.MatchRootDirection(mod_targetDir, t);
			}
		}
		#endregion

		#region Updatable
		/// <summary>
		/// Intrusive list links owned by UpdateQueue.
		/// </summary>
		IUpdatable IUpdatable.next { get; set; }
		IUpdatable IUpdatable.prev { get; set; }

		/// <summary>
		/// Leaves the queue if the actor is not an Actor.Actor or has no root. The eased fraction
		/// is _damping * deltaTime; with damping 3 at 60 fps each frame covers 5% of the remaining
		/// gap, and a fraction of 1 or more snaps to the target.
		/// </summary>
		public void DoUpdate()
		{
			Actor.Actor realActor = actor as Actor.Actor;
			if (realActor == null || realActor.root == null)
			{
				UpdateQueue.RemoveFromUpdateQueue(this);
				return;
			}

			_forward = Game.Utils.Math.RotateForwardXZ(realActor.root.localRotation);
			_localMoveDirection = Game.Utils.Math.InverseRotate(_moveDirection * _targetSpeedFactor, _forward);

			float t = _damping * Time.deltaTime;

			if (t < 1f)
			{
				_currentLocalMoveDirection += (_localMoveDirection - _currentLocalMoveDirection) * t;
				_currentSpeedFactor = _currentLocalMoveDirection.magnitude;
			}
			else
			{
				_currentLocalMoveDirection = _localMoveDirection;
				_currentSpeedFactor = _targetSpeedFactor;
			}

			if (isMoving)
			{
				// Both values must be below the minimum, so a slowdown still eases down until the
				// target is also near zero.
				if (_currentSpeedFactor < _speedFactorMin && _targetSpeedFactor < _speedFactorMin)
				{
					StopMove();
				}
				else
				{
					// The angle is 0 when the local vector points along +y and 90 when it points
					// along +x.
					_animator.SetFloat(_localAngleYParamID,
						Mathf.Atan2(_currentLocalMoveDirection.x, _currentLocalMoveDirection.y) * Mathf.Rad2Deg);
					_animator.SetFloat(_speedParamID, _currentSpeedFactor);
				}
			}
		}
		#endregion

		#region updating logic from animator

		private bool animationStateIsMotion
		{
			get { return _animController.baseLayerActiveStateTagID == _motionTagID; }
		}

		private bool AnimationStateInAir
		{
			get{ return _animController.baseLayerActiveStateTagID == _inAirTag; }
		}

		/// <summary>
		/// One-shot: the first time the base layer enters a "motion" state, the stored direction is
		/// applied and the handler unsubscribes.
		/// </summary>
		private void CheckBaseLayerStateChangeTag(int nextTagID, int prevTagID)
		{
			if (nextTagID == _motionTagID)
			{
				RotateTo(_moveDirection);
				_animController.BaseLayerStateTagChangeEvent -= CheckBaseLayerStateChangeTag;
			}
		}

		protected override void AddComponent(IActor actor)
		{
			base.AddComponent(actor);

			// SetSpeedFactor reads this component's Stats every call.
			_mechStatsComponent = actor.FindIface<MechStatsComponent>();
		}

		protected override void RemoveComponent()
		{
			// Deactivating first clears Moving and raises the stop event before the references are
			// dropped.
			if (actor.actorState == ActorState.Active)
				OnActorDeactivate();

			UpdateQueue.RemoveFromUpdateQueue(this);

			_animator = null;
			_animController = null;
			_mechStatsComponent = null;
			base.RemoveComponent();
		}

		public override void OnActorStart()
		{
			_animController = actor.FindIface<AnimationController>();
			_animator = _animController.animator;
			// The stored direction starts as zero, so the root forward is always taken here unless
			// directionLocked is set.
			moveDirection = actor.root.forward;
		}

		public override void OnActorDeactivate()
		{
			if (isMoving)
				StopMove();
		}
		#endregion

		#region IAbilityMotion impl.

		/// <summary>
		/// Flag set from State, shared by all motion and strafing checks.
		/// </summary>
		protected int stateMask { get; set; }

		public bool ability
		{
			get { return _animator.GetBool(_abilityId); }

			set
			{
				// Starting or ending an ability cuts a turn that is in progress when
				// stopRotateOnStopMove is set. A set Ability bit also stops moveDirection from
				// turning the body.
				if (_stopRotationOnStopMove)
					_animController.InterruptMatchRootTarget(false);

				if (value)
					stateMask |= State.Ability;
				else
					stateMask &= ~State.Ability;
				_animator.SetBool(_abilityId, value);
			}
		}
		public bool InAir
		{
			get { return (stateMask & State.InAir) != 0; }

			set
			{
				// The animator bool is written only on an actual change.
				if (value == InAir)
					return;

				if(value)
					stateMask |= State.InAir;
				else
					stateMask &= ~State.InAir;

				_animator.SetBool(_inAirId, value);
			}
		}

		#endregion
	}
}
