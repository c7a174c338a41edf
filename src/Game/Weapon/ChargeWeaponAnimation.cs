/*
 * Adds charge visuals to weapon animation. For weapons that implement IChargeWeapon, it listens to
 * ChargeStateChangedEvent, plays an optional start-charge clip and switches a set of particle
 * effects on or off. While charging, the component stays enabled so Update can size the effects
 * from the current charge. When charging stops, the effects are cleared and hidden and the
 * component disables itself.
 */
using Game.Common;
using UnityEngine;

namespace Game.Weapon
{
	[AddComponentMenu("Game/Weapon/Charge Weapon Animation")]
	public class ChargeWeaponAnimation : WeaponAnimation
	{
		[SerializeField] private ParticleSystem[] _effects;
		[SerializeField] private string _startChargeAnimName;
		[SerializeField] private bool _isStartChargeOverrideShot;


		private IChargeWeapon _weapon;

	    protected override void Start()
	    {
		    base.Start();
			// Starts with the effects hidden and Update off until a charge begins.
			UpdateEffects(false, null);
	    }

	    protected override void OnDestroy()
	    {
		    base.OnDestroy();
		    _startChargeAnimName = null;
	    }

	    private void OnCharge(bool isCharging, IChargeWeapon weapon)
		{
			if (isCharging && !string.IsNullOrEmpty(_startChargeAnimName) &&
				(_isStartChargeOverrideShot || !lastAnimationIsShot || !animation.isPlaying))
			{
                lastAnimationIsShot = false;
				animation.Play(_startChargeAnimName);
			}
			UpdateEffects(isCharging, weapon);
		}


		protected override void SubscribeToAnimatedEvents()
		{
			var chargeInterface = weapon as IChargeWeapon;
			if (null != chargeInterface)
			{
				chargeInterface.ChargeStateChangedEvent += OnCharge;
				// Matches the weapon's current charge state right away instead of waiting for the
				// next event.
				OnCharge(chargeInterface.isCharging, chargeInterface);
			}
			base.SubscribeToAnimatedEvents();
		}

		protected override void UnsubscribeFromAnimatedEvents()
		{
			var chargeInterface = weapon as IChargeWeapon;
			if (null != chargeInterface)
			{
				chargeInterface.ChargeStateChangedEvent -= OnCharge;
			}
			base.UnsubscribeFromAnimatedEvents();
		}

		protected void UpdateEffects(bool isCharging, IChargeWeapon weapon)
		{
			if (isCharging)
			{
				_weapon = weapon;
			}
			else
			{
				_weapon = null;
			}
			// Ties Update to the charge state; _weapon is also null whenever charging is off.
			enabled = isCharging;

			for (int i = 0; i < _effects.Length; ++i)
			{
				var emission = _effects[i].emission;
				if (!isCharging)
				{
					_effects[i].Clear();
					_effects[i].startSize = 0.0f;
				}
				emission.enabled = isCharging;
			}
		}

		protected void Update()
		{
			if (null == _weapon)
			{
				return;
			}
			for (int i = 0; i < _effects.Length; ++i)
			{
				// Size grows with the charge above the minimum: charge 6 with minimum 1 gives size
				// 5, and a fresh charge gives 0.
				_effects[i].startSize = _weapon.chargeValue - _weapon.minCharge;
			}
		}
	}
}
