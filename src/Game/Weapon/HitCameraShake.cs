/*
 * Shakes the camera with a set magnitude and duration, at the cached object's local position, each
 * time that cached object activates this registered delegate.
 */
namespace Game.Weapon
{
	using Camera;
	using ObjectCache;
	using UnityEngine;

	public class HitCameraShake : MonoBehaviour, ICachedObjectDelegate
	{
		[SerializeField] private float _magnitude;
		[SerializeField] private float _duration;
		[SerializeField] private CachedObject _cachedObject;

		private void Start()
		{
			this._cachedObject.AddDelegate(this);
		}

		private void OnDestroy()
		{
			if(this._cachedObject != null)
			{
				this._cachedObject.RemoveDelegate(this);
			}
			this._cachedObject = null;
		}

		public void OnActivate()
		{
			CameraShake.ShakeIfExist(this._magnitude, this._duration, this._cachedObject.transform.localPosition);
		}
	}
}
