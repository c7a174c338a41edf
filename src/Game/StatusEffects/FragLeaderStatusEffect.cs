/*
 * FragLeader status effect with a settable place and frag count; its ActiveTo is fixed at zero.
 */
namespace Game.StatusEffects
{
	public class FragLeaderStatusEffect : IStatusEffect
	{
		public FragLeaderStatusEffect(int place, int frags)
		{
			Place = place;
			Frags = frags;
		}

		public int Place { get; set; }

		public int Frags { get; set; }

		public uint ActiveTo { get { return 0; } }
		public StatusEffectsEnum Type { get { return StatusEffectsEnum.FragLeader; } }
	}
}
