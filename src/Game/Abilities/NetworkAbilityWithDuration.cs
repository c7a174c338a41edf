/*
 * Keeps an ability active for _duration seconds after a start, then ends it locally and tells the
 * network. UpdateState sets the end time from the lag-adjusted start, and LateUpdate checks it
 * every frame.
 */
using System.Linq;
using Scripts.Utils;
using UnityEngine;

namespace Game.Abilities
{
    public class NetworkAbilityWithDuration : NetworkAbility
    {
        protected float endTime;

        [SerializeField]
        protected float _duration;

        protected override void Awake()
        {
            // The configured cooldown counts from activation, so the active time is taken out of
            // it: a cooldown of 10 with a duration of 4 leaves 6, with a floor of 0.
            _activateCooldown = Mathf.Max(_activateCooldown - _duration, 0);
            base.Awake();
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (!active)
                return;

            active = endTime > Time.realtimeSinceStartup;
            if (!active)
            {
                // Moves to the next even version (3 becomes 4, 4 becomes 6) before announcing the
                // end.
                _version++;
                if (_version % 2 == 1)
                    _version++;

                CallRPCRemoteExecuteActorEvent();
            }
        }

        protected override void OnBeforeStartAbility(ref bool isStartDenied)
        {
            // A running ability cannot be started again.
            isStartDenied = isStartDenied || _active;
            base.OnBeforeStartAbility(ref isStartDenied);
        }

        public override float actionTime
        {
            get { return _duration * DurationModificator + _activateCooldown * CooldownModificator; }
        }

        public override float actionTimeUI
        {
            get { return active ? _duration * DurationModificator : _activateCooldown * CooldownModificator; }
        }

        protected override void UpdateState()
        {
            if (_active)
                endTime = Time.realtimeSinceStartup - GetNetworkLagDelta() + _duration * DurationModificator;
            base.UpdateState();
        }
    }
}
