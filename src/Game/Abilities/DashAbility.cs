/*
 * Dash ability with charges that pushes the locally controlled mech along its move direction for a
 * fixed number of physics steps. When the state becomes active, UpdateState adds that many
 * impulses and joins the fixed-update queue. DoFixedUpdate applies one impulse per step and leaves
 * the queue once the count runs out. While active, animation root motion is turned off. When it
 * turns back on, upward velocity is cut and an airborne mech gets a downward impulse.
 */
using UnityEngine;
using Game.Common;

using Scripts.Utils;

namespace Game.Abilities
{
	public class DashAbility : NetworkAbilityWithCharges, IFixedUpdatable
	{
		[SerializeField]
		private float _impulseX;

		[SerializeField]
		private float _impulseY;

		private Actor.IMotion _motion;
		private MechDynamics _mechDynamics;
        private AnimActor.AnimationController _animController;

		/// <summary>
		/// Number of steps in one dash, e.g. a 0.5 s duration with a 0.02 s step gives 25,
		/// truncated.
		/// </summary>
		int _maxForceApplications;
		/// <summary>
		/// Steps still to process; each activation adds a full dash, so activating again before it
		/// ends makes it longer.
		/// </summary>
		int _impulsesLeft = 0;

		#region IFixedUpdatable implementation
		IFixedUpdatable IFixedUpdatable.next { get; set; }
		IFixedUpdatable IFixedUpdatable.prev { get; set; }
		#endregion

		public override void OnActorStart()
		{
			base.OnActorStart ();
			_motion = Common.Iface.FindIface<Actor.IMotion>(actor);
			_mechDynamics = Common.Iface.FindIface<MechDynamics>(actor);
            _animController = Common.Iface.FindIface<AnimActor.AnimationController>(actor);
		}

		public override void OnActorDeactivate()
		{
			base.OnActorDeactivate ();
			// Clearing these makes both DoFixedUpdate and UpdateState skip their work until the
			// actor starts again.
			_motion = null;
			_mechDynamics = null;
            _animController = null;
		}

		public void DoFixedUpdate()
		{
			if (active && _motion != null && _mechDynamics != null)
			{
				var dir = _motion.moveDirection;
				// Vertical part: half the normalized vertical velocity, plus a quarter of gravity
				// when airborne, plus _impulseY, e.g. 0.6 gives 0.3, airborne gives
				// 0.3-2.4525=-2.1525, with _impulseY 5 gives 2.8475, times 0.02 gives 0.05695.
				dir.y = _mechDynamics.rigidbody.velocity.normalized.y / 2.0f;
				
				if (!_mechDynamics.isGrounded)
				{
					dir.y += Physics.gravity.y / 4.0f;
				}
				
				// Horizontal direction is scaled by _impulseX on both x and z.
				dir.x *= _impulseX;
				dir.z *= _impulseX;
				dir.y += _impulseY;
				
				dir *= Time.fixedDeltaTime;
				_mechDynamics.rigidbody.AddForce(dir, ForceMode.Impulse);
			}
			// The counter also drops while inactive, so after deactivation it runs down one per
			// step with no force applied.
			_impulsesLeft--;
			if (_impulsesLeft <= 0)
			{
				_impulsesLeft = 0;
				UpdateQueue.RemoveFromFixedUpdateQueue(this);
			}
		}

		protected override void Awake()
		{
			// Computed before base.Awake from the base's _duration and the physics step in use at
			// that moment.
			_maxForceApplications = (int)(_duration / Time.fixedDeltaTime);
			base.Awake();
		}

		protected override void UpdateState()
		{
			if (_actorNetwork.IsLocalControlled() && _mechDynamics != null && _animController != null)
			{
				if (active)
				{
					_impulsesLeft += _maxForceApplications;
					UpdateQueue.AddToFixedUpdateQueue(this);
				}

				// Runs only when root motion does not match the desired state, which is off while
				// active and on while inactive.
				if (active != !_animController.applyRootMotion)
				{
					_animController.applyRootMotion = !active;

					if(!active)
					{
						// Only upward speed is cut when the dash ends; falling speed is kept.
						var velocity = _mechDynamics.rigidbody.velocity;
						if (velocity.y > 0.0f)
						{
							velocity.y = 0;
							_mechDynamics.rigidbody.velocity = velocity;
						}

						if(!_mechDynamics.isGrounded)
						{
							// An airborne mech gets half of gravity as an extra impulse.
							_mechDynamics.rigidbody.AddForce(Physics.gravity / 2.0f, ForceMode.Impulse);
						}
					}
				}
			}

			base.UpdateState();
		}
	}
}
