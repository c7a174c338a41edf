/*
 * A state that returns to the previous state once _duration seconds have passed since its
 * activation time, unless a click first moves the ability forward. It checks the time in the
 * late-update queue only while active.
 */
using Game.Common;
using UnityEngine;

namespace Game.Abilities.States
{
    public class AbilityStateAdditionWait : AbilityState, ILateUpdatable
    {
        [SerializeField]
        float _duration;

        public ILateUpdatable next { get; set; }

        public ILateUpdatable prev { get; set; }

        public override void Activate()
        {
            base.Activate();
            UpdateQueue.AddToLateUpdateQueue(this);
        }

        public override void Deactivate()
        {
            UpdateQueue.RemoveFromLateUpdateQueue(this);
            base.Deactivate();
        }

        public override void Stop()
        {
            base.Stop();
            UpdateQueue.RemoveFromLateUpdateQueue(this);
        }

        protected override void InternalUpdateState()
        {
            _ability.GotoPrevStage();
        }

        public override void UpdateState()
        {
            _ability.GotoNextState();
        }

        public void DoLateUpdate()
        {
            // _activateTime is the lag-adjusted start, so a remote copy times out at the same
            // moment as the sender.
            if (Time.realtimeSinceStartup > _activateTime + _duration)
            {
                InternalUpdateState();
            }
        }
    }
}
