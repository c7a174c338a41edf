/*
 * Status effect with a type and an unsigned ActiveTo value.
 */
using System;

namespace Game.StatusEffects
{
	public interface IStatusEffect
	{
		StatusEffectsEnum Type { get; }
		uint ActiveTo { get; }
	}
}
