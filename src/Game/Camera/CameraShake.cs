using UnityEngine;

namespace Game.Camera
{
	/// <summary>
	/// Shakes the camera it sits on: a shake at a point moves the camera by random offsets of up to
	/// its magnitude, weakened with the distance from the camera and fading out over its duration.
	/// A stronger shake replaces a weaker one that is still running.
	/// </summary>
	public class CameraShake : MonoBehaviour
	{
		private static CameraShake _instance;

		[SerializeField]
		private float _maxDistance = 60f;

		private Transform _transform;
		private Vector3 _offset;
		private float _magnitude;
		private float _duration;
		private float _startTime;

		/// <summary>
		/// Does nothing while no camera has a shake.
		/// </summary>
		public static void ShakeIfExist(float magnitude, float duration, Vector3 position)
		{
			if (_instance != null)
				_instance.Shake(magnitude, duration, position);
		}

		public void Shake(float magnitude, float duration, Vector3 position)
		{
			if (duration <= 0f || _maxDistance <= 0f)
				return;
			float distance = Vector3.Distance(_transform.position, position);
			float strength = magnitude * Mathf.Clamp01(1f - distance / _maxDistance);
			if (strength <= 0f || strength < CurrentMagnitude())
				return;
			_magnitude = strength;
			_duration = duration;
			_startTime = Time.time;
		}

		private float CurrentMagnitude()
		{
			if (_duration <= 0f)
				return 0f;
			float left = 1f - (Time.time - _startTime) / _duration;
			return left <= 0f ? 0f : _magnitude * left;
		}

		private void Awake()
		{
			_transform = transform;
		}

		private void OnEnable()
		{
			_instance = this;
		}

		private void OnDisable()
		{
			RemoveOffset();
			if (_instance == this)
				_instance = null;
		}

		/// <summary>
		/// Runs after the camera controllers have placed the camera this frame.
		/// </summary>
		private void LateUpdate()
		{
			RemoveOffset();
			float magnitude = CurrentMagnitude();
			if (magnitude <= 0f)
			{
				_duration = 0f;
				return;
			}
			_offset = Random.insideUnitSphere * magnitude;
			_transform.localPosition += _offset;
		}

		private void RemoveOffset()
		{
			if (_offset == Vector3.zero)
				return;
			_transform.localPosition -= _offset;
			_offset = Vector3.zero;
		}
	}
}
