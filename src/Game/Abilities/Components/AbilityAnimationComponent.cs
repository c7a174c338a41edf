/*
 * Sets the actor's IMotion ability flag to true on Activate and to false on Deactivate. Both calls
 * assume Init has already found an IMotion on the actor.
 */
using Game.Actor;
using Game.Common;
using UnityEngine;

namespace Game.Abilities.Components
{
    public class AbilityAnimationComponent : AbilityComponent
    {
        private IMotion _motion;

        public override void Init(NetworkAbilityCustomizable ability)
        {
            base.Init(ability);
            _motion = Iface.FindIface<IMotion>(ability.actor);
        }

        #region implemented abstract members of AbilityComponent
        public override void Activate()
        {
            _motion.ability = true;
        }
        public override void Deactivate()
        {
            _motion.ability = false;
        }
        #endregion
    }
}
