/*
 * A state that advances the ability once its duration has passed from the lag-adjusted activation
 * time, checked from the late-update queue while active; clicks are ignored.
 */
using Game.Common;
using Game.Abilities.States.Charges;
using UnityEngine;

namespace Game.Abilities.States
{
    public class AbilityStateWithDuration : AbilityState, ILateUpdatable
    {
        [SerializeField]
        AbilityStateWithDurationType _durationType;

        [SerializeField]
        float _duration;

        float _endDurationTime;

        public float Duration
        {
            // _duration scaled by the mech's stat for _durationType: a Cooldown type uses
            // AbilityCooldown, and a Duration type stays unscaled. Needs Init to have set
            // _ability.
            get { return _duration * _ability.MechStatsComponent.GetModificator(_durationType); }
        }

        public float TimeRemaining
        {
            // Not clamped: the value is negative after the end has passed and before the next late
            // update advances the state.
            get { return _endDurationTime - Time.realtimeSinceStartup; }
        }

        public ILateUpdatable next { get; set; }

        public ILateUpdatable prev { get; set; }

        private void OnDestroy()
        {
            if (UpdateQueue.IsLateUpdating(this))
                UpdateQueue.RemoveFromLateUpdateQueue(this);
        }

        public override void Activate()
        {
            base.Activate();
            // If the change arrived 0.2 s late, _activateTime is now - 0.2, so a 5 s duration ends
            // 4.8 s from now, matching the sender.
            _endDurationTime = _activateTime + Duration;
            UpdateQueue.AddToLateUpdateQueue(this);
        }

        public override void Deactivate()
        {
            UpdateQueue.RemoveFromLateUpdateQueue(this);
            base.Deactivate();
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

        }

        public void DoLateUpdate()
        {
            if (Time.realtimeSinceStartup > _endDurationTime)
            {
                InternalUpdateState();
            }
        }
    }
}
