/*
 * EnergyArc whose per-target damage comes from an optional DamageMod, else the weapon's Damage.
 */
using UnityEngine;
using Game.Damage;

namespace Game.Weapon
{
	public class EnergyArcModed : EnergyArc
	{
		[SerializeField]
		private DamageMod _damageMod;

		protected override float GetDamage(IDamageController targetDamageController)
		{
			if (_damageMod != null)
				return _damageMod.GetDamage(this, targetDamageController);
			return this.Damage;
		}
	}
}
