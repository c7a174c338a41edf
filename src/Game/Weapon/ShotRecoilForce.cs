/*
 * Pushes a rigidbody with an impulse along each shot's direction, applied at the shot position, at
 * most once per minimum interval.
 */
using UnityEngine;

namespace Game.Weapon {
	[AddComponentMenu("Game/Weapon/Shot Recoil Force")]
	public class ShotRecoilForce : MonoBehaviour {
		private float _minPlayTime;
		[SerializeField]
		private float _minInterval;
		[SerializeField]
		private Rigidbody _rigidbody;
		[SerializeField]
		private float _recoilImpulse;
		[SerializeField]
		private MonoBehaviour _shootingWeapon;

		private void Start () {
			(_shootingWeapon as IShootingWeapon).DidShotEvent += DidShot;
		}

		private void OnDestroy () {
			if (_shootingWeapon != null) {
				(_shootingWeapon as IShootingWeapon).DidShotEvent -= DidShot;
				_shootingWeapon = null;
			}

			_rigidbody = null;
		}

		private void DidShot (IShootingWeapon weapon) {
			var time = Time.time;

			// With _minInterval 0.5, a push at 2.0 s blocks further pushes until a shot arrives
			// after 2.5 s; shots in between are ignored.
			if (_minPlayTime < time) {
				_minPlayTime = time + _minInterval;
				Vector3 position;
				Vector3 direction;
				weapon.GetLastShotMetrics(out position, out direction);
				_rigidbody.AddForceAtPosition(
					direction*_recoilImpulse, position, ForceMode.Impulse);
			}
		}
	}
}
