/*
 * Shows the energy shield of the player's current target through an EnergyShieldBarController. A
 * three-level chain is kept: a player change rebinds the target controller, a target change
 * rebinds the target's shield owner, and a shield addition pushes the tagged shield. Each level
 * detaches its old handler before attaching a new one, then pushes the current state down.
 * OnDestroy detaches every level.
 */
using Game.Actor;
using Game.Common;
using Game.Weapon;
using GameUI.Tools;
using UnityEngine;

namespace GameUI
{
	public class TargetEnergyShieldBar : MonoBehaviour
	{
		[SerializeField]
		private EnergyShieldBarController _energyShieldBarController;

		private ITargetController _targetController;
		private IEnergyShieldOwner _targetEnergyShieldOwner;

		[SerializeField]
		private string _shieldTag = "EnergyShield";

		private void Awake()
		{
			PlayerActor.InstanceChangedEvent += OnPlayerChanged;
			OnPlayerChanged(PlayerActor.instance);
		}

		private void OnDestroy()
		{
			PlayerActor.InstanceChangedEvent -= OnPlayerChanged;
			if (_targetController != null)
			{
				_targetController.TargetChangedEvent -= OnTargetChanged;
			}

			if (_targetEnergyShieldOwner != null)
			{
				_targetEnergyShieldOwner.ShieldSystemAdded -= SetEnergyShield;
			}
		}

		private void OnPlayerChanged(IActor player)
		{
			if (_targetController != null)
			{
				_targetController.TargetChangedEvent -= OnTargetChanged;
			}

			_targetController = player.FindIface<ITargetController>();

			if (_targetController != null)
			{
				_targetController.TargetChangedEvent += OnTargetChanged;
				// Calling the handler at once shows the existing target without waiting for the
				// next target change.
				OnTargetChanged(_targetController.target);
			}
			else
			{
				OnTargetChanged(null);
			}
		}

		private void OnTargetChanged(IAimTarget target)
		{
			if (_targetEnergyShieldOwner != null)
			{
				_targetEnergyShieldOwner.ShieldSystemAdded -= SetEnergyShield;
			}
			
			_targetEnergyShieldOwner = target.FindIface<IEnergyShieldOwner>();

			if (_targetEnergyShieldOwner != null)
			{
				_targetEnergyShieldOwner.ShieldSystemAdded += SetEnergyShield;
				// Looks up a shield that already exists under the tag. Later additions arrive
				// through ShieldSystemAdded.
				SetEnergyShield(_targetEnergyShieldOwner.GetShieldSystem(_shieldTag));
			}
			else
			{
				SetEnergyShield(null);
			}
		}

		private void SetEnergyShield(EnergyShieldSystem energyShieldSystem)
		{
			// Filters additions to the configured tag, and null clears the bar.
			if (energyShieldSystem != null && energyShieldSystem.ShieldTag != _shieldTag)
			{
				return;
			}

			_energyShieldBarController.SetEnergyShield(energyShieldSystem);
		}
	}
}
