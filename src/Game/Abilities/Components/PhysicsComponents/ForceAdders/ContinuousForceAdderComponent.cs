/*
 * Pushes the owning mech's rigidbody every physics step for as long as the ability is active,
 * using the summed output of its force suppliers. Init resolves the mech dynamics and lets each
 * supplier bind to the actor, so it must run before Activate. Activate joins the fixed-update
 * queue only on the locally controlled copy of the actor, and both Deactivate and Stop leave the
 * queue, so force stops being applied either way.
 */
using UnityEngine;
using Game.Common;

using Scripts.Utils;

namespace Game.Abilities.Components.PhysicsComponents.ForceAdders
{
    public class ContinuousForceAdderComponent : AbilityComponent, IFixedUpdatable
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
            // Cached here and used every step in DoFixedUpdate.
            _mechDynamics = Common.Iface.FindIface<MechDynamics>(actor);

            foreach (var forceVectorSupplier in _forceVectorSuppliers)
                forceVectorSupplier.Init(actor);
        }

        public override void Activate()
        {
            // Only the locally controlled actor enqueues itself, so remote copies never apply this
            // force.
            if (_ability.ActorNetwork.IsLocalControlled())
                UpdateQueue.AddToFixedUpdateQueue(this);
        }

        public override void Deactivate()
        {
            UpdateQueue.RemoveFromFixedUpdateQueue(this);
        }

        public override void Stop()
        {
            base.Stop();
            // Leaves the queue on Stop as well as on Deactivate, so no further force is applied
            // after either one.
            UpdateQueue.RemoveFromFixedUpdateQueue(this);
        }

        /// <summary>
        /// Called once per physics step while queued; sums every supplier's vector, scales it by
        /// the step length and applies it with the configured mode.
        /// </summary>
        public void DoFixedUpdate()
        {
            Vector3 forceVector = Vector3.zero;

            foreach (var forceVectorSupplier in _forceVectorSuppliers)
                forceVector += forceVectorSupplier.ForceVector;

            // Scales per step, e.g. suppliers (0,10,0) and (2,0,0) with a 0.02 s step give
            // (0.04,0.2,0).
            forceVector *= Time.fixedDeltaTime;

            _mechDynamics.rigidbody.AddForce(forceVector, _forceMode);
        }

        #region IFixedUpdatable implementation

        /// <summary>
        /// Link fields required by IFixedUpdatable so UpdateQueue can chain this component.
        /// </summary>
        public IFixedUpdatable next { get; set; }

        public IFixedUpdatable prev { get; set; }

        #endregion
    }
}
