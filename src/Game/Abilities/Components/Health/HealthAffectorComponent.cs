/*
 * Initializes its TargetSelector with the actor and, each time Work runs, applies the health
 * effect using the ability's version as the shot time.
 */
using UnityEngine;

namespace Game.Abilities.Components.Health
{
    public class HealthAffectorComponent : WorkComponent
    {
        [SerializeField] private TargetSelector _targetSelector;

        public override void Init(NetworkAbilityCustomizable ability)
        {
            base.Init(ability);
            _targetSelector.Init(ability.actor);
        }

        protected override void Work()
        {
            _targetSelector.AffectHealth(_ability.GetVersion());
        }
    }
}
