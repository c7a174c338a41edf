/*
 * Shakes the camera with the configured magnitude and duration from this object's local position
 * whenever the component is enabled.
 */
using Game.Camera;
using System;
using UnityEngine;

namespace Game.Weapon
{
	public class NewFxHitCameraShake : MonoBehaviour
	{
		[SerializeField]
		private Single _magnitude;

		[SerializeField]
		private Single _duration;

		public NewFxHitCameraShake()
		{
		}

		public void OnEnable()
		{
			CameraShake.ShakeIfExist(this._magnitude, this._duration, this.transform.localPosition);
		}
	}
}
