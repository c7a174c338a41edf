/*
 * A state that advances the ability once _cooldown seconds have passed since activation and the
 * ability's ChargeContainer holds at least _minChargesToContinue charges. The check runs every
 * late update while the state is active. Clicks are logged and ignored. TimeRemaining estimates
 * how long it will take until both conditions hold.
 */
using Game.Common;
using UnityEngine;

namespace Game.Abilities.States.Charges
{
    public class AbilityStateWithCooldownAndCharges : AbilityState, ILateUpdatable
    {
        [SerializeField]
        float _cooldown;

        [SerializeField]
        int _minChargesToContinue = 1;

        /// <summary>
        /// The raw configured value, without any stat modifier.
        /// </summary>
        public float Cooldown
        {
            get { return _cooldown; }
        }

        public float TimeRemaining
        {
            get
            {
                float timeToCooldown = _activateTime + _cooldown - Time.realtimeSinceStartup;
                // With enough charges only the cooldown counts, and the value turns negative once
                // the cooldown has passed.
                if (_ability.ChargeContainer.Charges >= _minChargesToContinue)
                    return timeToCooldown;
                // The container's RegenerationCooldown for the first missing charge plus one
                // RegenerationPeriod for each further missing charge; needing 3 charges with 1
                // held adds one period.
                float timeToCharges = _ability.ChargeContainer.RegenerationCooldown + _ability.ChargeContainer.RegenerationPeriod * (_minChargesToContinue - _ability.ChargeContainer.Charges - 1);
                return Mathf.Max(timeToCooldown, timeToCharges);
            }
        }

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

        public override void UpdateState()
        {
            Debug.Log("[AbilityStateWithCooldownAndCharges] Can't change state by external trigger");
        }

        public void DoLateUpdate()
        {
            if (Time.realtimeSinceStartup > _activateTime + _cooldown && _ability.ChargeContainer.Charges >= _minChargesToContinue)
            {
                InternalUpdateState();
            }
        }

        protected override void InternalUpdateState()
        {
            _ability.GotoNextState();
        }

        private void OnDestroy()
        {
            if (UpdateQueue.IsLateUpdating(this))
                UpdateQueue.RemoveFromLateUpdateQueue(this);
        }
    }
}
