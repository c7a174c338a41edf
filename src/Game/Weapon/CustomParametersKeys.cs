/*
 * Byte keys 1 to 6 for shield parameters, the same key type that equipment custom properties use.
 */
namespace Game.Weapon
{
	public struct CustomParametersKeys
	{
		public const byte ShieldHP = 1;
		public const byte RechargeRate = 2;
		public const byte ActivateHP = 3;
		public const byte SaveHP = 4;
		public const byte ManagedByAbility = 5;
		public const byte IsEnergyShield = 6;
	}
}
