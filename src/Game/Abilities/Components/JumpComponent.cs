/*
 * Finds the actor's jumping and dynamics interfaces in Init, refuses to start the ability unless
 * the mech is on the ground and triggers one jump on Activate; Deactivate does nothing.
 */
using Game.Common;
using UnityEngine;

namespace Game.Abilities.Components
{
    public class JumpComponent : AbilityComponent
    {
        private IJumping _jumping;
        private MechDynamics _dynamics;

        public override void Init(NetworkAbilityCustomizable ability)
        {
            base.Init(ability);
            _jumping = Iface.FindIface<IJumping>(ability.actor);
            _dynamics = Iface.FindIface<MechDynamics>(ability.actor);
        }

        public override void OnBeforeStartAbility(ref bool isStartDenied)
        {
            // Requires that Init found MechDynamics on the actor; an airborne mech adds a refusal
            // to the start check.
            isStartDenied |= !_dynamics.isGrounded;
            base.OnBeforeStartAbility(ref isStartDenied);
        }

        public override void Activate()
        {
            // Without an IJumping on the actor, activation does nothing.
            if (_jumping != null)
            {
                _jumping.Jump();
            }
        }

        public override void Deactivate()
        {
        }
    }
}
