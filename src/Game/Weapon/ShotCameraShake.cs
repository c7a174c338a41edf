/*
 * Shakes the camera at the position of each shot fired by the weapon component assigned in the
 * inspector, using the configured magnitude and duration.
 */
using Game.Camera;
using UnityEngine;

namespace Game.Weapon {
	[AddComponentMenu("Game/Weapon/Shot Camera Shake")]
	public class ShotCameraShake : MonoBehaviour {
		[SerializeField]
		private float _magnitude;
		[SerializeField]
		private float _duration;
		private IShootingWeapon _shootingWeapon;
		[SerializeField]
		private MonoBehaviour _shootingWeaponComponent;

		private void Start () {
			// The serialized reference is cleared after the cast, and OnDestroy unsubscribes
			// through the kept interface.
			_shootingWeapon = _shootingWeaponComponent as IShootingWeapon;
			_shootingWeapon.DidShotEvent += DidShot;
			_shootingWeaponComponent = null;
		}

		private void OnDestroy () {
			if (_shootingWeapon != null) {
				_shootingWeapon.DidShotEvent -= DidShot;
				_shootingWeapon = null;
			}

			_shootingWeaponComponent = null;
		}

		private void DidShot (IShootingWeapon weapon) {
			Vector3 position;
			Vector3 direction;
			_shootingWeapon.GetLastShotMetrics(out position, out direction);

			CameraShake.ShakeIfExist(_magnitude, _duration, position);
		}
	}
}
