/*
 * Applies the health effect once each time the actor's damage controller raises DestructedEvent.
 * Activate and Deactivate do nothing, so this runs whether or not the ability is active. Init
 * subscribes when a controller is found, and OnDestroy unsubscribes.
 */
using Game.Damage;
using UnityEngine;

namespace Game.Abilities.Components.Health
{
    public class OnDestructionHealthAffectorComponent : AbilityComponent
    {
        [SerializeField] private TargetSelector _targetSelector;

        private IDamageController _actorDamageController;

        public override void Init(NetworkAbilityCustomizable ability)
        {
            base.Init(ability);

            _targetSelector.Init(ability.actor);
            _actorDamageController = Common.Iface.FindIface<IDamageController>(ability.actor);

            if (_actorDamageController != null)
            {
                _actorDamageController.DestructedEvent += OnActorDestructed;
            }
        }

        public override void Activate()
        {
        }

        public override void Deactivate()
        {
        }

        private void OnActorDestructed(IDamageController damageController, DamageInfo damageInfo)
        {
            // The cast and Unity's overloaded == make both a destroyed actor object and a
            // non-MonoBehaviour actor count as null, so no effect is applied then.
            if (_ability == null || _ability.actor as MonoBehaviour == null)
                return;

            // Uses the ability's version as the shot time, as HealthAffectorComponent does.
            _targetSelector.AffectHealth(_ability.GetVersion());
        }

        private void OnDestroy()
        {
            if (_actorDamageController != null)
            {
                _actorDamageController.DestructedEvent -= OnActorDestructed;
            }
        }
    }
}
