/*
 * Target marker driven by the lock state rather than by target changes. It appears once the state
 * passes Locking, and its convergence is timed to finish at targetLockedTime. The override below
 * does not call the base handler, so the base never subscribes to the target controller.
 */
using UnityEngine;
using Game.Actor;
using Game.Common;
using Game.Weapon;

namespace Game.UI
{
	public class PlayerTargetLockingMarker: PlayerTargetMarker
	{
		ITargetLocking _targetLocking;

		protected override void OnDestroy()
		{
			UnsubscribeFromLocking();
			base.OnDestroy();
		}

		protected override void Activate()
		{
			base.Activate();

			// With the lock due in 0.5 s, the speed is set to 2 per second, which the base setter
			// then multiplies by its frame count. A lock due within 0.01 s, or already past, snaps
			// straight to full convergence.
			float delta = _targetLocking.targetLockedTime - Time.time;
			if (0.01f < delta)
			{
				ConvergenceSpeed = 1.0f / delta;
			}
			else
			{
				ConvergenceProgress = 1.0f;
			}
		}

		protected override void OnPlayerActorChanged(IActor actor)
		{
			UnsubscribeFromLocking();

			// FindIface gives null for a null actor, so the marker is deactivated.
			_targetLocking = actor.FindIface<ITargetLocking>();
			if (_targetLocking != null)
			{
				_targetLocking.TargetLockStateChangedEvent += OnTargetLockStateChanged;
				// Applies the current state at once, so the marker matches an actor that is
				// already locking.
				OnTargetLockStateChanged(_targetLocking.targetLockState, _targetLocking.targetLockState, _targetLocking);
			}
			else
			{
				Deactivate();
			}
		}

		void UnsubscribeFromLocking()
		{
			if (_targetLocking != null)
			{
				_targetLocking.TargetLockStateChangedEvent -= OnTargetLockStateChanged;
				_targetLocking = null;
			}
		}

		void OnTargetLockStateChanged(TargetLockState newState, TargetLockState oldState, ITargetLocking targetLocking)
		{
			if (TargetLockState.Locking < newState)
				Activate();
			else
				Deactivate();
		}
	}
}
