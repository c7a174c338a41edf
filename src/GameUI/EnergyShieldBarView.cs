/*
 * Spreads shield values to arrays of view delegates for health, activity and availability, plus an
 * optional delayed delegate that trails damage. Gains in health are applied to the delayed value
 * at once, and losses go through its delayed path.
 */
using BoolViewDelegates = GameUI.Tools.BoolViewDelegates;
using DelayedViewDelegates = GameUI.Tools.DelayedViewDelegates;
using ValueViewDelegates = GameUI.Tools.ValueViewDelegates;
using GameUI.Tools.BoolViewDelegates;
using GameUI.Tools.ValueViewDelegates;

namespace GameUI
{
	public class EnergyShieldBarView : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
		private ValueViewDelegates.ValueViewDelegate[] _hpDelegates;

		[UnityEngine.SerializeField]
		private BoolViewDelegates.BoolViewDelegate[] _activeDelagates;

		[UnityEngine.SerializeField]
		private BoolViewDelegates.BoolViewDelegate[] _availabilityViewDelegates;

		[UnityEngine.SerializeField]
		private DelayedViewDelegates.DelayedFloatViewDelegate _damagedDelayedFloatViewDelegate;

		/// <summary>
		/// Used when a different shield is bound. The delayed value is set directly, so the new
		/// shield's health does not animate from the old one.
		/// </summary>
		public void SetNewShield(float maxHp, float hp, bool active)
		{
			SetMaxHP(maxHp);
			_hpDelegates.SetCurrent(hp);
			_activeDelagates.SetBool(active);
			
			if (_damagedDelayedFloatViewDelegate != null)
			{
				_damagedDelayedFloatViewDelegate.CurrentValue = hp;
			}
		}

		public void SetMaxHP(float maxHp)
		{
			_hpDelegates.SetMax(maxHp);
			
			if (_damagedDelayedFloatViewDelegate != null)
			{
				_damagedDelayedFloatViewDelegate.SetMax(maxHp);
			}
		}

		public void SetCurrentHP(float hp)
		{
			_hpDelegates.SetCurrent(hp);
			
			if (_damagedDelayedFloatViewDelegate == null)
			{
				return;
			}
			
			var currentValue = _damagedDelayedFloatViewDelegate.CurrentValue;
			var targetValue = -_damagedDelayedFloatViewDelegate.TargetValue;

			// With no delayed value yet, or when health rose above it, the value jumps at once.
			// For example, 50 rising to 70 sets 70 with no lag.
			if (currentValue == null || currentValue < hp)
			{
				_damagedDelayedFloatViewDelegate.CurrentValue = hp;
				return;
			}

			if (targetValue != null)
			{
				if (targetValue < hp)
				{
					_damagedDelayedFloatViewDelegate.TargetValue = hp;
					return;
				}
			}

			// The remaining case is a drop in health, which the delegate shows with a lag.
			_damagedDelayedFloatViewDelegate.SetDelayed(hp);
		}

		public void SetActivity(bool active)
		{
			_activeDelagates.SetBool(active);
		}

		public void SetEnergyShieldAvailability(bool available)
		{
			_availabilityViewDelegates.SetBool(available);
			// An unavailable shield also clears both health displays to 0.
			if (!available)
			{
				_hpDelegates.SetCurrent(0);
				
				if (_damagedDelayedFloatViewDelegate != null)
				{
					_damagedDelayedFloatViewDelegate.CurrentValue = 0;
				}
			}
		}
	}
}
