/*
 * Wraps EnableDisableComponent so toggling happens only for the locally controlled actor, only for
 * other actors, or always, depending on the mode.
 */
using Scripts.Utils;
using UnityEngine;

namespace Game.Abilities.Components
{
    public class EnableDisableWithRoleConditionComponent : EnableDisableComponent
    {
        private enum Mode
        {
            PlayerOnly,
            OthersOnly,
            Always
        }

        [SerializeField] private Mode _mode;

        public override void Activate()
        {
            if (ShouldWork())
            {
                base.Activate();
            }
        }

        public override void Deactivate()
        {
            if (ShouldWork())
            {
                base.Deactivate();
            }
        }

        bool ShouldWork()
        {
            switch (_mode)
            {
                case Mode.PlayerOnly:
                    // The check runs on every call, so it follows the actor's control state at the
                    // moment of Activate or Deactivate.
                    return _ability.ActorNetwork.IsLocalControlled();
                case Mode.OthersOnly:
                    return !_ability.ActorNetwork.IsLocalControlled();
                case Mode.Always:
                default:
                    return true;
            }
        }
    }
}
