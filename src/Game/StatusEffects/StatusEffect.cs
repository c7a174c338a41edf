/*
 * Status effect with its type set at construction and a settable ActiveTo; a one-argument call
 * picks the first constructor and leaves ActiveTo at zero.
 */
namespace Game.StatusEffects
{
	public class StatusEffect : IStatusEffect
	{
		public StatusEffect(StatusEffectsEnum type)
		{
			Type = type;
		}

		public StatusEffect(StatusEffectsEnum type, uint activeTo = 0)
		{
			Type = type;
			ActiveTo = activeTo;
		}

		public StatusEffectsEnum Type { get; protected set; }
		public uint ActiveTo { get; set; }
	}
}
