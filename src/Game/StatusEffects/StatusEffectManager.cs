/*
 * Actor component that keeps the actor's status effects in one list and raises
 * StatusEffectsListChanged after changes made through its methods; type lookups return the first
 * match.
 */
using System;
using System.Collections.Generic;
using Game.Actor;
using Scripts.Utils;

namespace Game.StatusEffects
{
	public class StatusEffectManager : ActorComponent, IStatusEffectManager
	{
		public event Action StatusEffectsListChanged;

		readonly List<IStatusEffect> _effects = new List<IStatusEffect>();

		public List<IStatusEffect> GetStatusEffects()
		{
			// Returns the live list, so changes made through it raise no event.
			return _effects;
		}

		public void Add(IStatusEffect effect)
		{
			// The check uses equality, so adding the same effect again is ignored and raises no
			// event.
			if (_effects.Contains(effect))
				return;

			_effects.Add(effect);
			StatusEffectsListChanged.SafeInvoke();
		}

		public void Remove(IStatusEffect effect)
		{
			var removed = _effects.Remove(effect);
			// Raises the event even when the effect was not in the list.
			StatusEffectsListChanged.SafeInvoke();
		}

		public void Replace(IStatusEffect effect)
		{
			// Drops every effect of the same type, then adds this one and raises the event once.
			_effects.RemoveAll(delegate (IStatusEffect statusEffect) { return statusEffect.Type == effect.Type; });
			_effects.Add(effect);
			StatusEffectsListChanged.SafeInvoke();
		}

		public bool IsActive(StatusEffectsEnum type)
		{
			return _effects.Exists(effect => effect.Type == type);
		}
		public IStatusEffect GetEffectByType(StatusEffectsEnum type)
		{
			return _effects.Find(effect => effect.Type == type);
		}

		protected override void AddComponent(IActor actor)
		{
			base.AddComponent(actor);
		}

		protected override void RemoveComponent()
		{
			// Clearing here raises no event.
			_effects.Clear();
			base.RemoveComponent();
		}

	}
}
