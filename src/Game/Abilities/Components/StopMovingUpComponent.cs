/*
 * Cancels upward movement of the owning mech at the moment chosen by the WorkComponent work mode.
 * Horizontal and downward speed are left as they are.
 */
using UnityEngine;
using Game.Abilities.Components;

namespace Game.Abilities.Components
{
    public class StopMovingUpComponent : WorkComponent
    {
        private MechDynamics _mechDynamics;

        public override void Init(NetworkAbilityCustomizable ability)
        {
            base.Init(ability);
            _mechDynamics = Common.Iface.FindIface<MechDynamics>(_ability.actor);
        }

        protected override void Work()
        {
            var velocity = _mechDynamics.rigidbody.velocity;
            // E.g. velocity (3,5,-1) becomes (3,0,-1), while (3,-2,-1) is written back unchanged.
            if (velocity.y > 0.0f)
                velocity.y = 0;

            _mechDynamics.rigidbody.velocity = velocity;
        }
    }
}
