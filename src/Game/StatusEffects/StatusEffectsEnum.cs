/*
 * Status effect types: Unknown as zero plus five named effects.
 */
namespace Game.StatusEffects
{
	public enum StatusEffectsEnum
    {
		Unknown = 0,
		Jammer = 1,
		Bomb = 2,
		MultiKill = 3,
		FragLeader = 4,
		ArmorLowered = 5
	}
}
