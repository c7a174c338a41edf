using System;
using System.Collections.Generic;
using Game.Actor;
using Game.Common;
using UnityEngine;

namespace Game.Mutator
{
	/// <summary>
	/// Sits in a mech's hierarchy and applies the mutators of the mutator components registered
	/// with it: a component's mutators are applied while it is enabled and removed when it is
	/// disabled; all are removed when the controller goes away.
	/// </summary>
	public class MutatorsController : MonoBehaviour, IActorDependent
	{
		private readonly Dictionary<Guid, BaseMutatorComponent> _components = new Dictionary<Guid, BaseMutatorComponent>();
		private readonly HashSet<Guid> _applied = new HashSet<Guid>();
		private IActor _actor;

		public IActor actor
		{
			get
			{
				if (_actor == null)
					_actor = GetComponentInParent(typeof(IActor)) as IActor;
				return _actor;
			}
			set { _actor = value; }
		}

		public void AddMutatorComponent(BaseMutatorComponent component)
		{
			_components[component.id] = component;
		}

		public void ApplyMutatorComponent(BaseMutatorComponent component)
		{
			if (!_components.ContainsKey(component.id) || !_applied.Add(component.id))
				return;
			var mutators = component.mutators;
			for (int i = 0; i < mutators.Count; i++)
				mutators[i].ApplyModification();
		}

		/// <summary>
		/// Mutators are removed in the reverse order of their application, so stacked changes
		/// unwind exactly.
		/// </summary>
		public void RevertMutatorComponent(BaseMutatorComponent component)
		{
			if (!_applied.Remove(component.id))
				return;
			var mutators = component.mutators;
			for (int i = mutators.Count - 1; i >= 0; i--)
				mutators[i].RemoveModification();
		}

		private void OnDestroy()
		{
			foreach (var component in _components.Values)
			{
				if (component != null)
					RevertMutatorComponent(component);
			}
			_components.Clear();
			_applied.Clear();
		}
	}
}
