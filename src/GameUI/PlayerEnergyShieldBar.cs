/*
 * Tracks the current player's shield owner and feeds the shield with the configured tag into an
 * EnergyShieldBarController. On each player change it moves its ShieldSystemAdded handler to the
 * new owner and at once pushes the tagged shield, or null when there is no owner.
 */
using Game.Actor;
using Game.Common;
using Game.Weapon;
using GameUI.Tools;
using UnityEngine;

namespace GameUI
{
	public class PlayerEnergyShieldBar : UnityEngine.MonoBehaviour
	{
		[SerializeField]
		private EnergyShieldBarController _energyShieldBarController;
		private IEnergyShieldOwner _playerEnergyShieldOwner;

		[SerializeField]
		private string _shieldTag = "EnergyShield";

		private void Awake()
		{
			PlayerActor.InstanceChangedEvent += OnPlayerActorChanged;
			OnPlayerActorChanged(PlayerActor.instance);
		}

		private void OnDestroy()
		{
			PlayerActor.InstanceChangedEvent -= OnPlayerActorChanged;
		}

		private void OnPlayerActorChanged(IActor player)
		{
			if (_playerEnergyShieldOwner != null)
			{
				_playerEnergyShieldOwner.ShieldSystemAdded -= SetEnergyShield;
			}

			_playerEnergyShieldOwner = player.FindIface<IEnergyShieldOwner>();

			if (_playerEnergyShieldOwner != null)
			{
				_playerEnergyShieldOwner.ShieldSystemAdded += SetEnergyShield;
				SetEnergyShield(_playerEnergyShieldOwner.GetShieldSystem(_shieldTag));
			}
			else
			{
				SetEnergyShield(null);
			}
		}

		/// <summary>
		/// Shields added with another tag are ignored. Null still passes through, which clears the
		/// bar.
		/// </summary>
		private void SetEnergyShield(EnergyShieldSystem energyShieldSystem)
		{
			if (energyShieldSystem != null && energyShieldSystem.ShieldTag != _shieldTag)
			{
				return;
			}

			_energyShieldBarController.SetEnergyShield(energyShieldSystem);
		}

	}
}
