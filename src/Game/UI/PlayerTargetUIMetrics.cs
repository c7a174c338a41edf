/*
 * Computes where the player's current target's aim point lies inside this RectTransform, for the
 * ViewportDependentObject children to read. It tracks the camera controller and the player actor,
 * and it is enabled only while there is a target, so Update recomputes the position only then.
 * targetAimPointUIPosition holds x and y in rect units and z as the camera depth. TargetVisible
 * combines that enabled flag with the viewport check.
 */
using UnityEngine;
using Game.Actor;
using Game.Camera;
using Game.Common;
using Game.Weapon;

namespace Game.UI
{
	public class PlayerTargetUIMetrics: MonoBehaviour
	{
		public IAimTarget target { get; private set; }

		[System.NonSerialized]
		public Rect uiRect;

		[System.NonSerialized]
		public Vector3 targetAimPointUIPosition;

		UnityEngine.Camera _worldCamera;
		RectTransform _rectTransform;
		ITargetController _targetController;

		/// <summary>
		/// Starts true, so TargetVisible is false until a position has been computed.
		/// </summary>
		bool _isOutOfViewPort = true;

		public bool TargetVisible
		{
			get { return enabled && !_isOutOfViewPort; }
		}

		void Awake()
		{
			_rectTransform = transform as RectTransform;
			// Subscribes only when hosted on a RectTransform.
			if (_rectTransform != null)
			{
				CameraController.InstanceChangedEvent += OnCameraControllerChanged;
				OnCameraControllerChanged(CameraController.instance);
								
				PlayerActor.InstanceChangedEvent += OnPlayerActorChanged;
				OnPlayerActorChanged(PlayerActor.instance);

				if (target == null)
					enabled = false;
			}
		}

		void OnDestroy()
		{
			CameraController.InstanceChangedEvent -= OnCameraControllerChanged;
			// Sends a null change only when a camera controller existed, which deactivates the
			// target.
			if (CameraController.instance != null)
			{
				OnCameraControllerChanged(null);
			}

			PlayerActor.InstanceChangedEvent -= OnPlayerActorChanged;
			if (PlayerActor.instance != null)
			{
				OnPlayerActorChanged(null);
			}
		}

		void Deactivate()
		{
			if (target != null)
			{
				OnTargetChanged(null);
			}
		}
		
		void OnCameraControllerChanged(ICameraController controller)
		{
			if (controller == null)
			{
				Deactivate();
				_worldCamera = null;
			}
			else
			{
				// Uses Camera.main rather than a camera from the controller.
				_worldCamera = UnityEngine.Camera.main;
			}
		}

		void OnPlayerActorChanged(IActor actor)
		{
			if (_targetController != null)
			{
				_targetController.TargetChangedEvent -= OnTargetChanged;
			}

			if (actor != null)
			{
				_targetController = actor.FindIface<ITargetController>();
				if (_targetController != null)
				{
					_targetController.TargetChangedEvent += OnTargetChanged;
					var newTarget = _targetController.target;
					// Skips a redundant change when the new actor aims at the same target.
					if (newTarget != target)
					{
						OnTargetChanged(newTarget);
					}
					return;
				}
			}
			else
			{
				_targetController = null;
			}

			// Reached when there is no actor or no controller, and clears any target.
			Deactivate();
		}

		protected virtual void OnTargetChanged(IAimTarget newTarget)
		{
			target = newTarget;
			if (newTarget != null)
			{
				// Computes the position at once, so it is valid before the next Update.
				CalculateUIPosition(target, out targetAimPointUIPosition);
				enabled = true;
			}
			else
			{
				enabled = false;
			}
		}

		private void CalculateUIPosition(IAimTarget target, out Vector3 pos)
		{
			pos = Vector3.zero;
			if (target != null)
			{
				pos = _worldCamera.WorldToViewportPoint(target.aimPoint);
			}

			_isOutOfViewPort = CheckIfOutOfViewport(pos);
			// uiRect is refreshed on every call. Lock limits use its height.
			uiRect = _rectTransform.rect;
			// Maps viewport 0..1 into rect coordinates. With a rect of width 800 and x −400, a
			// viewport x of 0.5 becomes 0.
			pos.x = pos.x * uiRect.width + uiRect.x;
			pos.y = pos.y * uiRect.height + uiRect.y;
		}

		private bool CheckIfOutOfViewport(Vector3 position)
		{
			// Only the horizontal range and being behind the camera (z < 0) count. A point above
			// or below the view is still treated as inside.
			if (position.x < 0f || position.x > 1f)
			{
				return true;
			}
			if (position.z < 0f)
			{
				return true;
			}

			return false;
		}

		void Update()
		{
			CalculateUIPosition(target, out targetAimPointUIPosition);
		}
	}
}
