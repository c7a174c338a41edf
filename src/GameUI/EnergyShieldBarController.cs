/*
 * Binds one EnergyShieldSystem at a time to an EnergyShieldBarView. Rebinding detaches the old
 * shield, pushes the new shield's full state to the view, and then relays each ShieldStateChanged.
 * The shield counts as available only when it exists and has at least one enabled shield.
 */
using Game.Actor;
using Game.Damage;
using Game.Weapon;

namespace GameUI
{
	public class EnergyShieldBarController : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
		private EnergyShieldBarView _energyShieldBarView;

		private EnergyShieldSystem _currentEnergyShield;

		public void SetEnergyShield(EnergyShieldSystem energyShield)
		{
			if (_currentEnergyShield != null)
			{
				_currentEnergyShield.ShieldStateChanged -= OnShieldStateChanged;
			}

			_currentEnergyShield = energyShield;

			if (_currentEnergyShield != null)
			{
				_currentEnergyShield.ShieldStateChanged += OnShieldStateChanged;
				_energyShieldBarView.SetNewShield(_currentEnergyShield.MaxHp, _currentEnergyShield.Hp, _currentEnergyShield.IsShieldActive);
			}

			// A null shield marks the bar unavailable, which in the view also zeroes the displayed
			// health.
			_energyShieldBarView.SetEnergyShieldAvailability(_currentEnergyShield != null && _currentEnergyShield.EnabledShieldsCount > 0);
		}

		private void OnShieldStateChanged(EnergyShieldSystem shieldSystem)
		{
			_energyShieldBarView.SetMaxHP(shieldSystem.MaxHp);
			_energyShieldBarView.SetCurrentHP(shieldSystem.Hp);
			_energyShieldBarView.SetActivity(shieldSystem.IsShieldActive);

			_energyShieldBarView.SetEnergyShieldAvailability(shieldSystem.EnabledShieldsCount > 0);
		}
		
		private void OnDestroy()
		{
			if (_currentEnergyShield != null)
			{
				_currentEnergyShield.ShieldStateChanged -= OnShieldStateChanged;
			}
		}
	}
}
