/*
 * Drives an Animator from a ShootingWeapon's events. Each shot fires the shoot trigger, and the
 * reload boolean follows the reloading flag. Both parameter names are hashed once in Awake.
 */
using UnityEngine;

namespace Game.Weapon
{
	public class ShootingWeaponAnimator : MonoBehaviour
	{
		[SerializeField]
		private ShootingWeapon _shootingWeapon;

		[SerializeField]
		private Animator _animator;

		private int _shootHash;
		private int _reloadHash;

		[SerializeField]
		[Tooltip("Must be a trigger")]
		private string _shootParameterName = "Shot";

		[SerializeField]
		[Tooltip("Must be a boolean")]
		private string _reloadParameterName = "Reload";

		private void Awake()
		{
			// If either reference is missing, nothing is subscribed, so the handlers below run
			// only when both references were set at Awake.
			if (_animator == null || _shootingWeapon == null)
				return;

			_shootHash = Animator.StringToHash(_shootParameterName);
			_reloadHash = Animator.StringToHash(_reloadParameterName);

			_shootingWeapon.DidShotEvent += OnShot;
			_shootingWeapon.ReloadingEvent += OnReloading;
		}

		void OnShot(IShootingWeapon weapon)
		{
			_animator.SetTrigger(_shootHash);
		}

		void OnReloading(bool isReloading, bool wasReloading, float deltaAmmo, IShootingWeapon weapon)
		{
			_animator.SetBool(_reloadHash, isReloading);
		}
	}
}
