/*
 * Turns stealth on for the actor on Activate and off on Deactivate, and only when the actor is a
 * BaseCombatActor.
 */
using Game.ActorTools;
using UnityEngine;

namespace Game.Abilities.Components
{
    public class JammerComponent : AbilityComponent
    {
        public override void Activate()
        {
            var actor = _ability.actor as BaseCombatActor;
            if (actor != null)
            {
                actor.stealth = true;
            }
        }

        public override void Deactivate()
        {
            var actor = _ability.actor as BaseCombatActor;
            if (actor != null)
            {
                actor.stealth = false;
            }
        }
    }
}
