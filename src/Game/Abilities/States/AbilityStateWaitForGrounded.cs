/*
 * A state that advances the ability once the mech has left the ground and landed again, or after
 * _timeGuard seconds if it never leaves the ground. Init looks up the actor's MechDynamics,
 * Activate records whether the mech is already airborne, and DoLateUpdate polls the grounded flag
 * from the late-update queue. Only a locally controlled actor polls; other copies move on through
 * the network version. Clicks cannot move it.
 */
using Game.ActorNetwork;
using Game.Actor;
using Game.Common;
using UnityEngine;

namespace Game.Abilities.States
{
    public class AbilityStateWaitForGrounded : AbilityState, ILateUpdatable
    {
        [SerializeField]
        [Tooltip("Goto next state if mech didn't unground before this time guard.")]
        float _timeGuard;

        bool _wasOffGround;
        MechDynamics _mechDynamics;

        [SerializeField]
        bool _waitForUnground = true;

        public ILateUpdatable next { get; set; }

        public ILateUpdatable prev { get; set; }

        private void OnDestroy()
        {
            if (UpdateQueue.IsLateUpdating(this))
                UpdateQueue.RemoveFromLateUpdateQueue(this);
        }

        public override void Init(NetworkAbilityCustomizable ability)
        {
            base.Init(ability);
            _mechDynamics = ability.actor.FindIface<MechDynamics>();
        }

        public override void Activate()
        {
            base.Activate();
            _wasOffGround = !_mechDynamics.isGrounded;
            // When the mech is grounded at entry and _waitForUnground is off, the state advances
            // at once without joining the queue.
            if (!_wasOffGround && !_waitForUnground)
            {
                InternalUpdateState();
                return;
            }
            // Replaces the lag-adjusted start with the local clock, so the time guard counts from
            // this activation.
            _activateTime = Time.realtimeSinceStartup;
            if( Game.ActorNetwork.ActorNetwork.IsLocalControlledNetRole( _ability.ActorNetwork.netRole ) )
                UpdateQueue.AddToLateUpdateQueue(this);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Only locally controlled copies were queued, hence the membership check before
            // removal.
            if( UpdateQueue.IsLateUpdating( this ) )
                UpdateQueue.RemoveFromLateUpdateQueue(this);
        }

        public override void Stop()
        {
            UpdateQueue.RemoveFromLateUpdateQueue(this);
            base.Stop();
        }

        protected override void InternalUpdateState()
        {
            _ability.GotoNextState();
        }

        public override void UpdateState()
        {
            Debug.Log("[AbilityStateWaitForGrounded] Can't change state by external trigger");
        }

        public void DoLateUpdate()
        {
            if (!_wasOffGround && !_mechDynamics.isGrounded)
            {
                _wasOffGround = true;
            }

            if (_wasOffGround && _mechDynamics.isGrounded)
            {
                Debug.Log("[AbilityStateWaitForGrounded] Grounded");
                InternalUpdateState();
            }

            // Applies only before any takeoff. With a 0.5 s guard, a mech still grounded 0.5 s
            // after activation advances; once the mech is airborne there is no time limit and only
            // landing advances.
            if (!_wasOffGround && _activateTime + _timeGuard < Time.realtimeSinceStartup)
            {
                Debug.Log("[AbilityStateWaitForGrounded] TimeGuard");
                InternalUpdateState();
            }
        }
    }
}
