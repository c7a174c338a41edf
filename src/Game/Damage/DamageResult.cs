/*
 * Outcomes of applying an HP change: ignored, damaged, destroyed or healed.
 */
namespace Game.Damage
{
	public enum DamageResult
	{
		Ignored,
		Damaged,
		Destructed,
		Healed
	}
}
