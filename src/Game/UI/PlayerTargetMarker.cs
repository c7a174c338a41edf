/*
 * Follows the target's aim point in UI space and pulls its elements inward as it converges. Each
 * LateUpdate caps the aim-point depth at _baseDistance and shrinks it by ConvergenceProgress. It
 * then scales every element's local x and y by the previous distance divided by the new one, so
 * element offsets scale with 1/distance. Activation restarts ConvergenceProgress from a small
 * value, so the elements start far out and close in as the progress rises to 1.
 */
using Game.Actor;
using Game.Camera;
using Game.Common;
using Game.Weapon;
using UnityEngine;

namespace Game.UI
{
	public class PlayerTargetMarker: ViewportDependentObject
	{
		[SerializeField]
		int _skipUpdateFrameCount;
		[SerializeField]
		float _baseDistance;
		[SerializeField]
		float _startConvergenceProgress;
		[SerializeField]
		float _convergenceSpeed;

		protected float ConvergenceSpeed { 
			get { return _convergenceSpeed; }
			// Start assigns the serialized speed through this setter, so the inspector value is
			// multiplied once. For example, a speed of 2 with a count of 3 becomes 6.
			set { _convergenceSpeed = value * _skipUpdateFrameCount; }
		}

		/// <summary>
		/// Fraction of the real distance used for scaling. Growth stops once it reaches 1 or more.
		/// </summary>
		protected float ConvergenceProgress { get; set; }

		/// <summary>
		/// Last distance applied to the elements, used as the numerator of the next scale ratio.
		/// </summary>
		protected float _currentDistance;
		protected ITargetController _targetController;

		protected override void Start()
		{
			base.Start();
			ConvergenceSpeed = _convergenceSpeed;
			if (_startConvergenceProgress <= 0.001f)
			{
				_startConvergenceProgress = 0.001f;
			}
			_currentDistance = _baseDistance;

			PlayerActor.InstanceChangedEvent += OnPlayerActorChanged;
			OnPlayerActorChanged(PlayerActor.instance);
		}

		protected override void OnDestroy()
		{
			for (int i = 0; i < _elements.Length; i++)
			{
				_elements[i] = null;
			}
			_elements = null;

			UnsubscribeFromTargetController();

			PlayerActor.InstanceChangedEvent -= OnPlayerActorChanged;
			base.OnDestroy();
		}

		protected virtual void OnPlayerActorChanged(IActor actor)
		{
			UnsubscribeFromTargetController();
			// Stays null when there is no actor or no controller, which deactivates the marker.
			IAimTarget target = null;
			if (actor != null)
			{
				_targetController = actor.FindIface<ITargetController>();
				if (_targetController != null)
				{
					_targetController.TargetChangedEvent += OnTargetChanged;
					target = _targetController.target;
				}
			}
			OnTargetChanged(target);
		}

		void UnsubscribeFromTargetController()
		{
			if (_targetController != null)
			{
				_targetController.TargetChangedEvent -= OnTargetChanged;
				_targetController = null;
			}
		}

		protected virtual void Activate()
		{
			// Every activation, including a switch between two targets, restarts convergence from
			// the starting progress.
			ConvergenceProgress = _startConvergenceProgress;
			gameObject.SetActive(true);
		}

		protected virtual void Deactivate()
		{
			gameObject.SetActive(false);
		}

		protected virtual void OnTargetChanged(IAimTarget target)
		{
			if (target != null)
			{
				Activate();
			}
			else
			{
				Deactivate();
			}
		}

		protected virtual void UpdateScale(float distance)
		{
			// Example: real distance 10 with progress 0.25 gives 2.5. Coming from a previous
			// distance of 5, the scale is 2, which doubles the element offsets.
			if (ConvergenceProgress < 1.0f)
			{
				distance *= ConvergenceProgress;
				ConvergenceProgress += ConvergenceSpeed * Time.deltaTime;
			}
			// Multiplies the existing positions instead of setting them, so the offsets remain
			// relative to _currentDistance.
			float scale = _currentDistance / distance;
			_currentDistance = distance;
			UpdateScale(_elements, scale);
		}

		protected void UpdateScale(GameObject[] elements, float scale)
		{
			for (int i = 0, count = elements.Length; i < count; ++i)
			{
				var mT = elements[i].transform;
				var position = mT.localPosition;
				position.x *= scale;
				position.y *= scale;
				mT.localPosition = position;
			}
		}

		protected override void LateUpdate()
		{
			base.LateUpdate();
			if (!_playerTargetUIMetrics.TargetVisible)
			{
				return;
			}

			Vector3 pos = _playerTargetUIMetrics.targetAimPointUIPosition;
			float distance = pos.z;
			// Beyond _baseDistance the markers stop shrinking.
			if (_baseDistance < distance)
			{
				distance = _baseDistance;
			}
			UpdateScale(distance);

			// z holds depth from the metrics. It is cleared so the marker lies on the UI plane.
			pos.z = 0;
			transform.localPosition = pos;
		}
	}
}
