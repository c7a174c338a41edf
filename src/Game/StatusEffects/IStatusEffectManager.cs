/*
 * Status effect manager: add, remove or replace effects, query them by type, and raise a
 * list-change event.
 */
using System;
using BattleMechs.Client.Message.Battle;

namespace Game.StatusEffects
{
	public interface IStatusEffectManager
	{
		event Action StatusEffectsListChanged;
		void Add(IStatusEffect effect);
		void Remove(IStatusEffect effect);
		bool IsActive(StatusEffectsEnum type);
		IStatusEffect GetEffectByType(StatusEffectsEnum type);
		void Replace(IStatusEffect effect);
	}
}
