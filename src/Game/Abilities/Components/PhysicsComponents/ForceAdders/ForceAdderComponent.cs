/*
 * Gives the owning mech's rigidbody a single push, at the moment chosen by WorkComponent's work
 * mode. The push is the sum of all configured force suppliers, applied with the configured
 * ForceMode and without scaling by the step time.
 */
using UnityEngine;
using Game.Common;

using Scripts.Utils;

namespace Game.Abilities.Components.PhysicsComponents.ForceAdders
{
    public class ForceAdderComponent : WorkComponent
    {
        [SerializeField]
        private ForceMode _forceMode;

        [SerializeField]
        private ForceVectorSupplier[] _forceVectorSuppliers;

        private MechDynamics _mechDynamics;

        public override void Init(NetworkAbilityCustomizable ability)
        {
            base.Init(ability);

            var actor = ability.actor;
            // Resolved once here, and each supplier is bound to the same actor.
            _mechDynamics = Iface.FindIface<MechDynamics>(actor);

            foreach (var forceVectorSupplier in _forceVectorSuppliers)
                forceVectorSupplier.Init(actor);
        }

        protected override void Work()
        {
            // Only the locally controlled actor applies the push, so remote copies do nothing.
            if (_ability.ActorNetwork.IsLocalControlled() == false)
                return;

            Vector3 forceVector = Vector3.zero;

            foreach (var forceVectorSupplier in _forceVectorSuppliers)
                forceVector += forceVectorSupplier.ForceVector;

            // Unlike the continuous adder, the sum is not multiplied by fixedDeltaTime; the
            // ForceMode alone sets how it is interpreted.
            _mechDynamics.rigidbody.AddForce(forceVector, _forceMode);
        }
    }
}
