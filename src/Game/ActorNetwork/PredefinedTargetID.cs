/*
 * Integer target ids with fixed values, grouped as constants on a struct.
 */
namespace Game.ActorNetwork
{
	public struct PredefinedTargetID 
	{
		public const int MechBody = 0;
        public const int EquipWithoutSlot = 1;
		public const int EnergyShield = 25;
	}
}
