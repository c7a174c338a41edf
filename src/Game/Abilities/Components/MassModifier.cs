/*
 * Adds _modifier to the actor's rigidbody mass on Activate and subtracts it on Deactivate. For
 * example, 1000 + 200 gives 1200 while active and returns to 1000 if the calls are paired.
 */
using UnityEngine;

namespace Game.Abilities.Components
{
    public class MassModifier : AbilityComponent
    {
        [SerializeField] private float _modifier;
        private Rigidbody _rigidbody;

        public override void Init(NetworkAbilityCustomizable ability)
        {
            base.Init(ability);
            // When no Rigidbody is found, both calls do nothing.
            _rigidbody = Common.Iface.FindIface<Rigidbody>(ability.actor);
        }

        public override void Activate()
        {
            if (_rigidbody != null)
            {
                _rigidbody.mass += _modifier;
            }
        }

        public override void Deactivate()
        {
            if (_rigidbody != null)
            {
                _rigidbody.mass -= _modifier;
            }
        }
    }
}
