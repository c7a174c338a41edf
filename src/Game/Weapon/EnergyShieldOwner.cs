/*
 * Keeps an actor's energy shield systems keyed by tag. Adding one sets up its hitables for the
 * actor, parents it to the actor root, moves it to the aim point when the actor is an IAimTarget,
 * stores it and raises ShieldSystemAdded.
 */
using System;
using System.Collections.Generic;
using Game.Actor;
using Game.Common;
using Game.Damage;
using UnityEngine;
using Scripts.Utils;

namespace Game.Weapon
{
	public class EnergyShieldOwner : IEnergyShieldOwner
	{
		public event Action<EnergyShieldSystem> ShieldSystemAdded;

		private readonly IActor _actor;
		private readonly Dictionary<string, EnergyShieldSystem> _systems = new Dictionary<string, EnergyShieldSystem>();

		public EnergyShieldOwner(IActor actor)
		{
			_actor = actor;
		}

		void IEnergyShieldOwner.AddShieldSystem(EnergyShieldSystem shieldSystem)
		{
			Hitable.InitHitables(_actor, shieldSystem.gameObject);

			// Attach to owner.
			var shieldTransform = shieldSystem.transform;
			// false keeps the local transform values instead of the world pose.
			shieldTransform.SetParent(_actor.root, false);

			var aimTarget = _actor as IAimTarget;
			if (aimTarget != null)
				shieldTransform.position = aimTarget.aimPoint;

			var shieldTag = shieldSystem.ShieldTag;
			// A second system with the same tag replaces the first.
			_systems[shieldTag] = shieldSystem;
			ShieldSystemAdded.SafeInvoke(shieldSystem);
		}

		EnergyShieldSystem IEnergyShieldOwner.GetShieldSystem(string tag)
		{
			EnergyShieldSystem shield;
			// An unknown tag leaves shield null, so null is returned.
			_systems.TryGetValue(tag, out shield);

			return shield;
		}
	}
}
