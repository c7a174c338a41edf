/*
 * Moves a shooting origin through a fixed list of local positions, one step per shot. The shots
 * come from the weapon component it subscribes to in Start and leaves in OnDestroy.
 */
using UnityEngine;

namespace Game.Weapon {
	[AddComponentMenu("Game/Weapon/Shootin Position Queue")]
	public class ShootingPositionQueue : MonoBehaviour {
		private int _positionIndex;
		[SerializeField]
		private Vector3[] _localShootingPositions;
		[SerializeField]
		private Transform _shootingOrigin;
		[SerializeField]
		private MonoBehaviour _shootingWeaponComponent;

		private void Start () {
			(_shootingWeaponComponent as IShootingWeapon).DidShotEvent += DidShot;
		}

		private void OnDestroy () {
			if (_shootingWeaponComponent != null) {
				(_shootingWeaponComponent as IShootingWeapon).DidShotEvent -= DidShot;
				_shootingWeaponComponent = null;
			}
		}

		private void DidShot (IShootingWeapon weapon) {
			_shootingOrigin.localPosition = _localShootingPositions[_positionIndex];

			// The index is incremented before the check and wraps to zero, so with three positions
			// the origin visits 0, 1, 2, 0 on successive shots.
			if (_localShootingPositions.Length <= ++_positionIndex) {
				_positionIndex = 0;
			}
		}
	}
}
