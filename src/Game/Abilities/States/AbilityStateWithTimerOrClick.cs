/*
 * Splits the timer state's exits: expiry, or an already stopped timer, goes to _stateIndexByTimer,
 * and a click goes to _stateIndexByClick.
 */
using UnityEngine;

namespace Game.Abilities.States
{
    public class AbilityStateWithTimerOrClick : AbilityStateWithTimer
    {
        [SerializeField]
        int _stateIndexByClick;

        [SerializeField]
        int _stateIndexByTimer;

        public override void UpdateState()
        {
            _ability.GotoState(_stateIndexByClick);
        }

        protected override void InternalUpdateState()
        {
            _ability.GotoState(_stateIndexByTimer);
        }
    }
}
