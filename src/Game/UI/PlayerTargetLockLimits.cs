/*
 * Places two mirrored brackets at the target's aim-point height, spread to the on-screen width of
 * the lock detection cone at the target's distance. They are shown only while the lock state is
 * past Locking. The angle-and-FOV factor is computed once per player actor. LateUpdate smooths the
 * width toward distance × factor × UI height ÷ aim-point depth.
 */
using UnityEngine;
using Game.Common;
using Game.Core;
using Game.Weapon;
using Game.Actor;
using Game.Camera;

namespace Game.UI
{
	public class PlayerTargetLockLimits : ViewportDependentObject
	{
		ITargetController _targetController;
		/// <summary>
		/// Current smoothed half-gap between the two brackets, in UI units.
		/// </summary>
		float _width;
		/// <summary>
		/// Reused for both brackets. Its z comes from Start, while x and y are rewritten every
		/// frame.
		/// </summary>
		Vector3 _position;
		float _lockAngleAndFovFactor;

		protected ITargetLocking TargetLocking { get; private set; }

		protected override void Start()
		{
			base.Start();
			_position = transform.position;
			PlayerActor.InstanceChangedEvent += PlayerActorChanged;
			PlayerActorChanged(PlayerActor.instance);
		}

		protected override void OnDestroy()
		{
			PlayerActor.InstanceChangedEvent -= PlayerActorChanged;
			UnsubscribeTargetLocking();
			_targetController = null;
			base.OnDestroy();
		}

		void PlayerActorChanged(IActor actor)
		{
			// Drops the old lock-state subscription before the new actor is examined.
			UnsubscribeTargetLocking();

			// FindIface gives null for a null player actor, so the marker is disabled.
			TargetLocking = actor.FindIface<ITargetLocking>();
			if (TargetLocking != null)
			{
				var targetController = actor.FindIface<ITargetController>();
				if (targetController != _targetController)
				{
					_targetController = targetController;
					if (targetController != null)
					{
						var detectionSettings = targetController as ITargetDetectionAngleSettings;
						if (detectionSettings != null)
						{
							float cosAngle = detectionSettings.cosTargetDetectionAngle;
							// sqrt(1/cos² − 1) equals the tangent of the detection angle. For
							// example, cos 0.5 gives sqrt(3) ≈ 1.732, which is tan 60°.
							_lockAngleAndFovFactor = Mathf.Sqrt((1 / (cosAngle * cosAngle)) - 1);
						}
						// Dividing by 2·tan(FOV/2), the view height at unit depth, makes the
						// factor a fraction of the screen height. With a 60° FOV the divisor is
						// about 1.155. This step needs CameraController.instance to exist.
						_lockAngleAndFovFactor /= Mathf.Tan(CameraController.instance.camera.fieldOfView * Mathf.Deg2Rad * 0.5f) * 2;
						TargetLocking.TargetLockStateChangedEvent += OnTargetLockStateChanged;
						// Replays the current state, with Disabled as the old state, so visibility
						// is correct immediately.
						OnTargetLockStateChanged(TargetLocking.targetLockState, TargetLockState.Disabled, TargetLocking);
						return;
					}
				}
			}
			TargetLocking = null;
			_targetController = null;
			gameObject.SetActive(false);
		}

		protected virtual void OnTargetLockStateChanged(TargetLockState newState, TargetLockState oldState, ITargetLocking targetLocking)
		{
			// Visible only for lock states declared after Locking in the enum.
			gameObject.SetActive(TargetLockState.Locking < newState);
		}

		void UnsubscribeTargetLocking()
		{
			if (TargetLocking != null)
			{
				TargetLocking.TargetLockStateChangedEvent -= OnTargetLockStateChanged;
				TargetLocking = null;
			}
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			// The base call has already shown or hidden the elements to match viewport visibility.
			if (!_playerTargetUIMetrics.TargetVisible)
			{
				return;
			}

			_position.y = _playerTargetUIMetrics.targetAimPointUIPosition.y;
			// Moves a quarter of the way toward the target width each frame. From 0 toward 100 the
			// width goes 25, 43.75, 57.8 and so on.
			_width += (_targetController.distanceToTarget *
				_lockAngleAndFovFactor *
				_playerTargetUIMetrics.uiRect.height /
				_playerTargetUIMetrics.targetAimPointUIPosition.z - _width) * 0.25f;

			// Element 0 is placed left and element 1 right of centre, so _elements needs at least
			// two entries.
			_position.x = -_width;
			_elements[0].transform.localPosition = _position;
			_position.x = _width;
			_elements[1].transform.localPosition = _position;
		}
	}
}
