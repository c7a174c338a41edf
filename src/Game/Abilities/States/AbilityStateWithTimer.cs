/*
 * A state that advances the ability when the ability's shared Timer expires. Activation starts the
 * timer and listens for Expired, or advances at once when _forceNew is off and the timer is
 * already in the Stopped state. Leaving the state stops the listening. Clicks do nothing.
 */
using Game.Actor.Components;
using Game.Utils.Timers;
using UnityEngine;
using Timer = Game.Utils.Timers.Timer;

namespace Game.Abilities.States
{
    public class AbilityStateWithTimer : AbilityState
    {
        [SerializeField]
        bool _forceNew;

        public float InitialTime
        {
            get { return _ability.Timer.InitialTime; }
        }

        public float RemainingTime
        {
            get { return _ability.Timer.RemainingTime; }
        }

        public override void Activate()
        {
            base.Activate();

            if (!_forceNew && _ability.Timer.State == Timer.TimerState.Stopped)
            {
                InternalUpdateState();
                return;
            }

            _ability.Timer.StartTimer(_forceNew);
            // The handler binds to the most derived InternalUpdateState override.
            _ability.Timer.Expired += InternalUpdateState;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Removing a handler that was never added, as after the immediate advance, does
            // nothing.
            _ability.Timer.Expired -= InternalUpdateState;
        }

        public override void Stop()
        {
            base.Stop();
            if (_ability.Timer != null)
            {
                _ability.Timer.Expired -= InternalUpdateState;
            }
        }

        protected override void InternalUpdateState()
        {
            _ability.GotoNextState();
        }

        public override void UpdateState()
        {

        }
    }
}
