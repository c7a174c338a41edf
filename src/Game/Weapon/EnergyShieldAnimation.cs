/*
 * Plays the shield's animation when the shield turns on, and the optional deactivation clip when
 * it turns off. On actor activation it finds the EnergyShieldSystem; with a LODController it
 * listens for shield changes only while visible at LOD index up to _maxLODIndex, otherwise it
 * listens all the time. _isSubscribedToShieldEvents prevents double subscription, and Clear
 * removes every handler on deactivation, removal and destruction.
 */
using Game.Actor;
using Game.LOD;
using UnityEngine;

namespace Game.Weapon
{
	public class EnergyShieldAnimation : BehaviourActorComponent
	{
		[SerializeField]
		private int _maxLODIndex;
		[SerializeField]
		private Animation _animation;
		[SerializeField]
		private string _deactivationAnimName;

		private bool _isShieldActive;
		private EnergyShieldSystem _shieldSystem;
		private bool _isSubscribedToShieldEvents;
		private LODController _lodController;

		public override void OnActorActivate()
		{
			base.OnActorActivate();
			_shieldSystem = Common.Iface.FindIface<EnergyShieldSystem>(actor);
			if (_shieldSystem != null)
			{
				_lodController = Common.Iface.FindIface<LODController>(actor);
				if (_lodController != null)
				{
					_lodController.LODChangedEvent += OnLODChanged;
					// int.MaxValue as the old LOD applies the current LOD state at once.
					OnLODChanged(_lodController.lod, int.MaxValue, _lodController.isVisible);
				}
				else if (_isSubscribedToShieldEvents == false)
				{
					_isSubscribedToShieldEvents = true;
					_shieldSystem.ShieldStateChanged += OnShieldStateChanged;
					// Syncs with the current shield state right after subscribing.
					OnShieldStateChanged(_shieldSystem);
				}
			}
		}

		public override void OnActorDeactivate()
		{
			base.OnActorDeactivate();
			Clear();
		}

		protected override void RemoveComponent()
		{
			// Runs the deactivation cleanup if removed while still active.
			if (actor.actorState == ActorState.Active)
				OnActorDeactivate();
			
			base.RemoveComponent();
		}

		void Clear()
		{
			if (_lodController != null)
				_lodController.LODChangedEvent -= OnLODChanged;
			_lodController = null;

			if (_shieldSystem != null)
				_shieldSystem.ShieldStateChanged -= OnShieldStateChanged;
			_isSubscribedToShieldEvents = false;
			_shieldSystem = null;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			Clear();
			_animation = null;
			_deactivationAnimName = null;
		}

		private void OnLODChanged(int newLODIndex, int oldLODIndex, bool isVisible)
		{
			if (isVisible && newLODIndex <= _maxLODIndex)
			{
				if (_isSubscribedToShieldEvents == false)
				{
					_isSubscribedToShieldEvents = true;
					_shieldSystem.ShieldStateChanged += OnShieldStateChanged;
					OnShieldStateChanged(_shieldSystem);
				}
			}
			else if (_isSubscribedToShieldEvents)
			{
				_shieldSystem.ShieldStateChanged -= OnShieldStateChanged;
				_isSubscribedToShieldEvents = false;
			}
		}

		private void OnShieldStateChanged(EnergyShieldSystem shieldSystem)
		{
			var newState = shieldSystem.IsShieldActive;
			// Only changes play a clip; the stored state survives unsubscribing, so a change while
			// hidden plays on resubscribe.
			if (_isShieldActive != newState)
			{
				_isShieldActive = newState;
				if (newState)
					_animation.Play();
				else if (string.IsNullOrEmpty(_deactivationAnimName) == false)
					_animation.Play(_deactivationAnimName);
			}
		}
	}
}
