/*
 * Makes a grounded actor jump through its jumping interface when the ability turns active, and can
 * be permanently disabled by Break.
 */
using System;
using UnityEngine;

namespace Game.Abilities
{
    public class JumpAbility : NetworkAbilityWithDuration
    {
        private IJumping _jumping;
        private MechDynamics _dynamics;
        private bool broken;

        public override void OnActorStart()
        {
            base.OnActorStart();
            _jumping = Common.Iface.FindIface<IJumping>(actor);
            _dynamics = Common.Iface.FindIface<MechDynamics>(actor);
        }

        /// <summary>
        /// The flag is never cleared, so every later start is refused; the view shows the broken
        /// state with a time of -1.
        /// </summary>
        public void Break(Action<Common.IActionEventProvider> brokenAction)
        {
            broken = true;
            if (abilityView)
                abilityView.SetState(AbilityView.State.Broken, -1);
        }

        /// <summary>
        /// Refuses a start once broken, before the cooldown time, or while the mech is off the
        /// ground.
        /// </summary>
        protected override void OnBeforeStartAbility(ref bool isStartDenied)
        {
            isStartDenied = isStartDenied || broken;
            isStartDenied = isStartDenied || Time.realtimeSinceStartup < _nextActionTime;
            isStartDenied = isStartDenied || !_dynamics.isGrounded;
        }

        protected override void UpdateState()
        {
            // The base runs first so equipment, UI and sound update before the jump; the active
            // setter calls this only on a change.
            base.UpdateState();

            if (active)
            {
                _jumping.Jump();
            }
        }

        public override string GetAbilityName()
        {
            if (!string.IsNullOrEmpty(_name))
                return _name;

            return "JumpingRobot";
        }

        public override string GetAbilityIcon()
        {
            if (!string.IsNullOrEmpty(_icon))
                return _icon;

            return "ch_Jump";
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            abilityView = null;
            _jumping = null;
        }
    }
}
