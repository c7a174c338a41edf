/*
 * Wraps the actor's Animator. Each frame DoUpdate polls transitions on the base and second layers
 * and raises tag events, advances an active root-direction match and eases the second layer's
 * weight. MatchRootDirection starts a turn that uses Animator.MatchTarget when the animator drives
 * root motion, and Rigidbody rotation otherwise. In physics mode with applyRootMotion set,
 * DoFixedUpdate turns the animator's per-frame root delta into a damped rigidbody velocity. The
 * late update calls registered IAnimDependantUpdate objects. AddComponent needs an Animator under
 * the root, and OnActorStart supplies the Rigidbody that the physics paths use.
 */
using UnityEngine;
using Game.Actor;
using Game.Common;
using System.Collections.Generic;

namespace Game.AnimActor
{
	public class AnimationController :	ActorComponent, IUpdatable, IFixedUpdatable, ILateUpdatable
	{
		[System.Serializable]
		public class Config
		{
			public bool isAnimatorControlRootMotion;
			public float velocityDamping;
            public bool enableRotateBody;
		}

		/// <summary>
		/// Bits of stateMask: a root turn in progress and a second-layer weight blend in progress.
		/// </summary>
		protected class State
		{
			public const int MatchRootTarget = 1;
			public const int UpdateSecondLayerWeight = 2;
		}

		/// <summary>
		/// Objects called from DoLateUpdate; AddToAnimDependentQueue rejects duplicates.
		/// </summary>
		private List<IAnimDependantUpdate> _animDependantUpdate = new List<IAnimDependantUpdate>();

		/// <summary>
		/// The blend progress drops by 10 * deltaTime, so a layer weight change completes in about
		/// 0.1 s.
		/// </summary>
		private const float LayerDamping = 10f;
		private static int _actionParamID = Animator.StringToHash("action");

		private bool _isAnimatorControlRootMotion = false;
		public Animator animator { get; private set; }
		private Transform rootTransform { get; set; }

		/// <summary>
		/// Starts at MaxValue so a DoFixedUpdate before the first DoUpdate gives a near-zero target
		/// velocity.
		/// </summary>
		private float _lastFrameDeltaTime = float.MaxValue;
		private bool _applyPhysRootMotion;
		private Rigidbody _rigidbody;
		private float _velocityDamping;

		private float _matchRootTargetDuration;
		private bool _isMatchRootTargetInTransition;
		/// <summary>
		/// MatchRootDirection sets the position weights to zero, so this position has no effect on
		/// the turns it starts.
		/// </summary>
		private Vector3 _matchRootPosition;
		private Quaternion _matchRootRotation;
		private MatchTargetWeightMask _matchTargetWeightMask;

		public bool isMatchingRootTarget
		{
			get { return (stateMask & State.MatchRootTarget) != 0; }
		}

		/// <summary>
		/// While a layer is in transition, the next-state info holds the destination state;
		/// otherwise it holds the current state, so the active tag properties report where the
		/// layer is going.
		/// </summary>
		private AnimatorTransitionInfo _baseLayerAnimatorTransitionInfo;
		private AnimatorStateInfo _baseLayerNextAnimatorStateInfo;

		private AnimatorStateInfo _secondLayerNextAnimatorStateInfo;
		private AnimatorTransitionInfo _secondLayerAnimatorTransitionInfo;

		#region SWITCH LAYERS
		/// <summary>
		/// Blend progress runs from 1 down to 0, and the weight is target - diff * progress.
		/// </summary>
		private float _secondLayerWeightLerpProgress;
		private float _targetSecondLayerWeight;
		private float _secondLayerWeightDiff;
		private float _secondLayerWeight;
		#endregion

		private int _action;
        bool _enableRotateBody = false;

		public AnimationController(Config config)
		{
			_isAnimatorControlRootMotion = config.isAnimatorControlRootMotion;
			_velocityDamping = config.velocityDamping;
            _enableRotateBody = config.enableRotateBody;
		}

		public void MatchRootDirection(Vector2 direction, float duration)
		{
			stateMask |= State.MatchRootTarget;
            // The 2D direction is read as (x, z); with rotate-body enabled the root's current
            // forward y is kept so the pitch is not flattened.
            _matchRootRotation = Quaternion.LookRotation(
                new Vector3(direction.x, _enableRotateBody? rootTransform.forward.y : 0, direction.y), rootTransform.up);

            _matchTargetWeightMask = new MatchTargetWeightMask(Vector3.zero, 1f);

			_matchRootTargetDuration = duration;

			StartMatchRootTarget();
			// Recording the transition state lets UpdateMatchRootTarget restart the match when a
			// transition begins or ends.
			_isMatchRootTargetInTransition = isBaseLayerInTransition;
		}

		public void InterruptMatchRootTarget(bool shouldComplete)
		{
			// The flag is cleared in both root motion modes; shouldComplete is only passed to the
			// Animator.
			if(animator.isMatchingTarget)
				animator.InterruptMatchTarget(shouldComplete);

			stateMask &= ~State.MatchRootTarget;
		}

		/// <summary>
		/// Only the animator mode starts anything here; physics mode advances per frame in
		/// UpdatePhysicsMatchRootTarget.
		/// </summary>
		private void StartMatchRootTarget()
		{
			if (_isAnimatorControlRootMotion)
			{
				if (animator.isMatchingTarget)
					animator.InterruptMatchTarget(false);

				AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);

                if(Mathf.Epsilon < stateInfo.length)
                {
				    // The match window uses normalized time: for length 2 s, normalizedTime 3.25
				    // and duration 0.5, it runs from 0.25 to 0.5. Zero-length states are skipped.
				    float progress = stateInfo.normalizedTime - Mathf.Floor(stateInfo.normalizedTime);
				    animator.MatchTarget(_matchRootPosition, _matchRootRotation, AvatarTarget.Root, _matchTargetWeightMask,
					    progress, progress + _matchRootTargetDuration/stateInfo.length);
                }
			}
		}

		private void UpdateMatchRootTarget()
		{
			float t = Time.deltaTime;

			if (_isAnimatorControlRootMotion)
			{
				_matchRootTargetDuration -= t;
				// Four frames of slack: the match ends only once the remaining time drops below
				// minus that amount.
				float dt = t * 4;

				if (_matchRootTargetDuration < -dt)
				{
					if(animator.isMatchingTarget)
						animator.InterruptMatchTarget(false);

					stateMask &= ~State.MatchRootTarget;
				}
				else if (_isMatchRootTargetInTransition != isBaseLayerInTransition)
				{
					_isMatchRootTargetInTransition = isBaseLayerInTransition;
					// During animation transition current match can be interrupted
					// Make the stop condition realized
					if (_matchRootTargetDuration < dt)
						_matchRootTargetDuration = dt;

					StartMatchRootTarget();
				}
				else if (0f < _matchRootTargetDuration && animator.isMatchingTarget == false)
				{
					// During animation transition match can be interrupted by other TargetMatching movement
					// Make normal finishing possible
					if (_matchRootTargetDuration < dt)
						_matchRootTargetDuration = dt;

					StartMatchRootTarget();
				}
			}
			else
			{
				UpdatePhysicsMatchRootTarget(t);
			}
		}

		private void UpdatePhysicsMatchRootTarget(float dt)
		{
			// Each step covers dt / remaining of the gap. With 0.3 s left and steps of 0.1 the
			// fractions are 1/3, 1/2 and 1, so it ends exactly on time; a zero duration gives
			// infinity and finishes at once.
			float progress = dt / _matchRootTargetDuration;

			_matchRootTargetDuration -= dt;
			if (1f <= progress)
			{
				progress = 1f;
				stateMask &= ~State.MatchRootTarget;
			}

			_rigidbody.MoveRotation(Quaternion.Lerp(_rigidbody.rotation, _matchRootRotation, progress * _matchTargetWeightMask.rotationWeight));

			// Position moves only when the X weight is above 0.1, Z uses its own weight, and Y is
			// never changed.
			if (0.1f < _matchTargetWeightMask.positionXYZWeight.x)
			{
				Vector3 position = _rigidbody.position;
				position.x += (_matchRootPosition.x - position.x) * progress * _matchTargetWeightMask.positionXYZWeight.x;
				position.z += (_matchRootPosition.z - position.z) * progress * _matchTargetWeightMask.positionXYZWeight.z;
				_rigidbody.MovePosition(position);
			}
		}

		#region events publishing

		/// <summary>
		/// Transition events carry the transition's user name hash; state tag events carry (new
		/// tag, previous tag).
		/// </summary>
		public event System.Action<int> BaseLayerTransitionTagEvent;
		public event System.Action<int, int> BaseLayerStateTagChangeEvent;

		public event System.Action<int> SecondLayerTransitionTagEvent;
		public event System.Action<int, int> SecondLayeStateChangeTagEvent;

		public bool isBaseLayerInTransition { get; private set; }
		public bool isSecondLayerInTransition { get; private set; }

		public int baseLayerActiveStateTagID { get {return _baseLayerNextAnimatorStateInfo.tagHash; } }
		public int secondLayerActiveStateTagID { get { return _secondLayerNextAnimatorStateInfo.tagHash; } }

		public float baseLayerActiveStateLength { get { return _baseLayerNextAnimatorStateInfo.length; } }
		public float secondLayerActiveStateLength { get { return _secondLayerNextAnimatorStateInfo.length; } }

		public float baseLayerActiveStateNormalizedTime { get { return _baseLayerNextAnimatorStateInfo.normalizedTime; } }
		public float secondLayerActiveStateNormalizedTime { get { return _secondLayerNextAnimatorStateInfo.normalizedTime; } }

		private void CheckAnimatorTransitions()
		{
			// During a transition the events fire once per new transition, detected by a changed
			// name hash, and report the destination tag at the start of the blend.
			isBaseLayerInTransition = animator.IsInTransition(0);
			if (isBaseLayerInTransition)
			{
				int id = _baseLayerAnimatorTransitionInfo.nameHash;
				_baseLayerAnimatorTransitionInfo = animator.GetAnimatorTransitionInfo(0);
				if (id != _baseLayerAnimatorTransitionInfo.nameHash)
				{
					int stateTag = _baseLayerNextAnimatorStateInfo.tagHash;
					_baseLayerNextAnimatorStateInfo = animator.GetNextAnimatorStateInfo(0);

					if (_baseLayerAnimatorTransitionInfo.userNameHash != 0)
					{
                        if (BaseLayerTransitionTagEvent != null)
                            BaseLayerTransitionTagEvent(_baseLayerAnimatorTransitionInfo.userNameHash);
					}

					// This fires whenever either tag is nonzero, even when both are equal.
					if (stateTag != 0 || _baseLayerNextAnimatorStateInfo.tagHash != 0)
					{
						if (BaseLayerStateTagChangeEvent != null)
							BaseLayerStateTagChangeEvent(_baseLayerNextAnimatorStateInfo.tagHash, stateTag);
					}
				}
			}
			else
			{
				int stateTag = _baseLayerNextAnimatorStateInfo.tagHash;
				_baseLayerNextAnimatorStateInfo = animator.GetCurrentAnimatorStateInfo(0);
				// Clearing the cached transition lets the next transition be detected even if it
				// has the same name hash.
				_baseLayerAnimatorTransitionInfo = default(AnimatorTransitionInfo);

				if (stateTag != _baseLayerNextAnimatorStateInfo.tagHash && BaseLayerStateTagChangeEvent != null)
					BaseLayerStateTagChangeEvent(_baseLayerNextAnimatorStateInfo.tagHash, stateTag);
			}

			// The second layer is polled only when the animator has more than one layer; its
			// transition tags also switch that layer's weight before the event is raised.
			if (1 < layerCount)
			{
				isSecondLayerInTransition = animator.IsInTransition(1);
				if (isSecondLayerInTransition)
				{
					int id = _secondLayerAnimatorTransitionInfo.nameHash;
					_secondLayerAnimatorTransitionInfo = animator.GetAnimatorTransitionInfo(1);
					if (id != _secondLayerAnimatorTransitionInfo.nameHash)
					{
						int stateTag = _secondLayerNextAnimatorStateInfo.tagHash;
						_secondLayerNextAnimatorStateInfo = animator.GetNextAnimatorStateInfo(1);

						if (_secondLayerAnimatorTransitionInfo.userNameHash != 0)
						{
							CheckSecondLayerTransitionTag(_secondLayerAnimatorTransitionInfo.userNameHash);

							if (SecondLayerTransitionTagEvent != null)
								SecondLayerTransitionTagEvent(_secondLayerAnimatorTransitionInfo.userNameHash);
						}

						if (stateTag != 0 || _secondLayerNextAnimatorStateInfo.tagHash != 0)
						{
							if(SecondLayeStateChangeTagEvent != null)
									SecondLayeStateChangeTagEvent(_secondLayerNextAnimatorStateInfo.tagHash, stateTag);
						}
					}
				}
				else
				{
					int stateTag = _secondLayerNextAnimatorStateInfo.tagHash;
					_secondLayerNextAnimatorStateInfo = animator.GetCurrentAnimatorStateInfo(1);
					_secondLayerAnimatorTransitionInfo = default(AnimatorTransitionInfo);

					if (stateTag != _secondLayerNextAnimatorStateInfo.tagHash && SecondLayeStateChangeTagEvent != null)
						SecondLayeStateChangeTagEvent(_secondLayerNextAnimatorStateInfo.tagHash, stateTag);
				}
			}
		}

		private static int _enableSecondLayerTagID = Animator.StringToHash("enableSecondLayer");
		private static int _disableSecondLayerTagID = Animator.StringToHash("disableSecondLayer");
		private void CheckSecondLayerTransitionTag(int tagID)
		{
			if (tagID == _enableSecondLayerTagID)
				secondLayerWeight = 1f;
			else if (tagID == _disableSecondLayerTagID)
				secondLayerWeight = 0f;
		}
		#endregion


		public int layerCount { get; private set; }

		/// <summary>
		/// The getter returns the target weight, not the blended value. Setting restarts the blend
		/// from the current weight: current 0.2 set to 1 gives diff 0.8, and at progress 0.5 the
		/// weight is 0.6.
		/// </summary>
		public float secondLayerWeight
		{
			get { return _targetSecondLayerWeight; }

			set
			{
				_secondLayerWeightLerpProgress = 1f;
				_targetSecondLayerWeight = value;
				_secondLayerWeightDiff = value - _secondLayerWeight;
				stateMask |= State.UpdateSecondLayerWeight;
			}
		}

		private void UpdateSecondLayerWeight()
		{
			float progress = _secondLayerWeightLerpProgress - LayerDamping * Time.deltaTime;

			if (progress < 0f)
			{
				_secondLayerWeight = _targetSecondLayerWeight;
				stateMask &= ~State.UpdateSecondLayerWeight;
			}
			else
			{
				_secondLayerWeightLerpProgress = progress;
				_secondLayerWeight = _targetSecondLayerWeight - _secondLayerWeightDiff*progress;
			}
			// Layer index 1 is the layer written by every blend step, including the final snap to
			// the target.
			animator.SetLayerWeight(1, _secondLayerWeight);
		}

		public int action
		{
			get { return _action; }
			set
			{
				_action = value;
				animator.SetInteger(_actionParamID, value);
			}
		}

		public bool applyRootMotion
		{
			get
			{
				return _isAnimatorControlRootMotion ? animator.applyRootMotion : _applyPhysRootMotion;
			}
			set
			{
				// In animator mode this forwards to the Animator; otherwise the flag decides
				// whether DoFixedUpdate runs.
				if (_isAnimatorControlRootMotion)
				{
					animator.applyRootMotion = value;
				}
				else
				{
					_applyPhysRootMotion = value;
					if (value)
						UpdateQueue.AddToFixedUpdateQueue(this);
					else
						UpdateQueue.RemoveFromFixedUpdateQueue(this);
				}
			}
		}

		protected override void AddComponent(IActor actor)
		{
			animator = actor.root.GetComponentInChildren<Animator>();
			// Without an Animator, base.AddComponent is skipped.
			if(animator == null)
				return;

			rootTransform = actor.root;
			layerCount = animator.layerCount;

			base.AddComponent(actor);
		}

		protected override void RemoveComponent()
		{
			if(actor != null && actor.actorState == ActorState.Active)
				OnActorDeactivate();

			_rigidbody = null;
			animator = null;

			base.RemoveComponent();
		}

		public override void OnActorStart()
		{
			IPhysical realActor = actor as IPhysical;

			// Only IPhysical actors supply a Rigidbody; the physics root motion and physics turn
			// paths dereference it.
			_rigidbody = realActor != null ? realActor.rigidbody : null;
		}

		public override void OnActorActivate()
		{
			UpdateQueue.AddToUpdateQueue(this);
			UpdateQueue.AddToLateUpdateQueue(this);
			// The fixed queue is joined here only when physics root motion was already requested.
			if(_applyPhysRootMotion)
				UpdateQueue.AddToFixedUpdateQueue(this);

			animator.enabled = true;
		}

		public override void OnActorDeactivate()
		{
			animator.enabled = false;

			UpdateQueue.RemoveFromUpdateQueue(this);
			UpdateQueue.RemoveFromLateUpdateQueue(this);
			UpdateQueue.RemoveFromFixedUpdateQueue(this);
		}

		#region IUpdatable impl.

		IUpdatable IUpdatable.next { get; set; }

		IUpdatable IUpdatable.prev { get; set; }

		public void DoUpdate()
		{
			// Transitions are polled first so the match and any listeners see this frame's tags.
			CheckAnimatorTransitions();

            // With physics root motion the turn advances in DoFixedUpdate instead.
            if (isMatchingRootTarget && _applyPhysRootMotion == false)
                UpdateMatchRootTarget();

			if((stateMask & State.UpdateSecondLayerWeight) != 0)
				UpdateSecondLayerWeight();

			// Saved for DoFixedUpdate, which converts the animator's per-frame delta into a
			// velocity.
			_lastFrameDeltaTime = Time.deltaTime;
		}
		#endregion

		#region ILateUpdatable

		ILateUpdatable ILateUpdatable.next { get; set; }
		ILateUpdatable ILateUpdatable.prev { get; set; }
		public void DoLateUpdate()
		{
			int n = _animDependantUpdate.Count;
			// Calls every registered object in the order it was added.
			for (int i = 0; i < n; i++)
			{
				IAnimDependantUpdate obj = _animDependantUpdate[i];
				obj.AfterAnimatorUpdate();
			}
		}
		#endregion

		#region IFixedUpdatable impl.

		IFixedUpdatable IFixedUpdatable.next { get; set; }

		IFixedUpdatable IFixedUpdatable.prev { get; set; }

		public void DoFixedUpdate()
		{
			// Target velocity is the root delta divided by the last frame time: a delta x of 0.05
			// over 0.02 s gives 2.5; with damping 0.5 a velocity of 0 moves to 1.25. Inside a
			// fixed update Time.deltaTime returns the fixed step.
			float dt = 1f/_lastFrameDeltaTime;
			Vector3 direction = animator.deltaPosition;

			Vector3 velocity = _rigidbody.velocity;
			float damping = Time.deltaTime * _velocityDamping;

			velocity.x += (direction.x*dt - velocity.x) * damping;
			velocity.z += (direction.z*dt - velocity.z) * damping;
			// Vertical velocity comes from the animation only when gravity weight is below 0.5;
			// otherwise physics keeps its own y.
			if (animator.gravityWeight < 0.5f)
				velocity.y = direction.y*dt;

			_rigidbody.velocity = velocity;

			if (isMatchingRootTarget)
				UpdatePhysicsMatchRootTarget(Time.fixedDeltaTime);
		}
		#endregion

		protected int stateMask { get; set; }

		public void AddToAnimDependentQueue(IAnimDependantUpdate obj)
		{
			// Adding an object twice has no effect, and removing an absent one does nothing.
			if(_animDependantUpdate.Contains(obj) == false)
				_animDependantUpdate.Add(obj);
		}

		public void RemoveFromAnimDependentQueue(IAnimDependantUpdate obj)
		{
			if(_animDependantUpdate.Contains(obj))
				_animDependantUpdate.Remove(obj);
		}
	}
}
