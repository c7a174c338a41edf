/*
 * Puts a status effect of a configured type on the owning actor while the ability is active. Init
 * creates one StatusEffect instance and finds the actor's status-effect manager. Activate adds
 * that same instance and Deactivate removes it.
 */
namespace Game.Abilities.Components
{
    using Actor;
    using Common;
    using StatusEffects;
    using UnityEngine;

    public class StatusEffectComponent : AbilityComponent
    {
        [SerializeField]
        private StatusEffectsEnum _statusEffectType;

        private StatusEffect _statusEffect;

        private IStatusEffectManager _statusEffectManager;

        public override void Init(NetworkAbilityCustomizable ability)
        {
            base.Init(ability);

            // One instance is kept for the component's lifetime, so Remove receives the same
            // object that Add did.
            _statusEffect = new StatusEffect(_statusEffectType);
            _statusEffectManager = Iface.FindIface<IStatusEffectManager>(_ability.actor);
        }

        public override void Activate()
        {
            // Actors without a status-effect manager are skipped on both add and remove.
            if (_statusEffectManager != null)
                _statusEffectManager.Add(_statusEffect);
        }

        public override void Deactivate()
        {
            if (_statusEffectManager != null)
                _statusEffectManager.Remove(_statusEffect);
        }
    }
}
