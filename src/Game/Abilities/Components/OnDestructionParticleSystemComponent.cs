/*
 * Plays every listed particle system when the actor's damage controller raises DestructedEvent.
 * Activate and Deactivate do nothing, so this reaction does not depend on the ability being
 * active. Init subscribes when a controller is found, and OnDestroy unsubscribes.
 */
using Game.Damage;
using UnityEngine;

namespace Game.Abilities.Components
{
    public class OnDestructionParticleSystemComponent : AbilityComponent
    {
        [SerializeField] private ParticleSystem[] _particleSystems;

        private IDamageController _actorDamageController;

        public override void Init(NetworkAbilityCustomizable ability)
        {
            base.Init(ability);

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

        private void OnActorDestructed(IDamageController damageController, DamageInfo info)
        {
            for (int i = 0; i < _particleSystems.Length; i++)
            {
                // Entries are not null-checked, so every slot in the array must be assigned.
                _particleSystems[i].Play();
            }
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
