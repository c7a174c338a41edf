/*
 * Waits like AbilityStateWaitForGrounded, but goes to _stateIndexIfGrounded on landing or time-out
 * and to _stateIndexIfClicked on a click, instead of stepping to the next state.
 */
using UnityEngine;

namespace Game.Abilities.States
{
    public class AbilityStateWaitForClickOrGrounded : AbilityStateWaitForGrounded
    {
        [SerializeField]
        int _stateIndexIfClicked;

        [SerializeField]
        int _stateIndexIfGrounded;

        protected override void InternalUpdateState()
        {
            _ability.GotoState(_stateIndexIfGrounded);
        }

        public override void UpdateState()
        {
            _ability.GotoState(_stateIndexIfClicked);
        }
    }
}
