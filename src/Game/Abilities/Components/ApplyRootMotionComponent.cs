/*
 * Sets root motion on the actor's AnimationController to the configured state on Activate and to
 * the opposite state on Deactivate. This happens only when the actor is controlled locally.
 */
using Scripts.Utils;
using UnityEngine;

namespace Game.Abilities.Components
{
    public class ApplyRootMotionComponent : AbilityComponent
    {
        [SerializeField]
        [Tooltip("Will apply the selected state on activate and the opposite on deactivate")]
        private bool _rootMotionState;

        private Game.AnimActor.AnimationController _animationController;

        public override void Init(NetworkAbilityCustomizable ability)
        {
            base.Init(ability);
            _animationController = Common.Iface.FindIface<Game.AnimActor.AnimationController>(_ability.actor);
        }

        public override void Activate()
        {
            SetRootMotion(_rootMotionState);
        }

        public override void Deactivate()
        {
            SetRootMotion(!_rootMotionState);
        }

        private void SetRootMotion(bool state)
        {
            // For actors that are not locally controlled, the controller keeps its current
            // root-motion setting.
            if (_ability.ActorNetwork.IsLocalControlled())
            {
                _animationController.applyRootMotion = state;
            }
        }
    }
}
