/*
 * Owner of energy shield systems: add one, find one by tag, and learn of additions through an
 * event.
 */
using Game.Equipment;
using System;
using BattleMechs.Client.Message;

namespace Game.Weapon
{
	public interface IEnergyShieldOwner
	{
		event Action<EnergyShieldSystem> ShieldSystemAdded;
		void AddShieldSystem(EnergyShieldSystem shieldSystem);
		EnergyShieldSystem GetShieldSystem(string tag);
	}
}
