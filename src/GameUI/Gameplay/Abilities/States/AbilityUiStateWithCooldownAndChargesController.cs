/*
 * UI for a cooldown state that has charges. A duration view is sized and updated from the state's
 * remaining time each frame.
 */
using Game.Abilities.States;
using Game.Abilities.States.Charges;
using UnityEngine;

namespace GameUI.Gameplay.Abilities.States
{
    public class AbilityUiStateWithCooldownAndChargesController : AbilityUiStateController
    {
        [SerializeField] private AbilityUiStateWithDurationView _abilityStateWithDurationView;

        private AbilityStateWithCooldownAndCharges _abilityStateWithDuration;


        public override void Init(AbilityCustomizableController abilityController, AbilityState state)
        {
            base.Init(abilityController, state);

            _abilityStateWithDuration = state as AbilityStateWithCooldownAndCharges;

            // The assignment inside the condition sets enabled to whether the cast succeeded. The
            // body runs only when it did, and a disabled component skips LateUpdate.
            if (enabled = _abilityStateWithDuration != null)
            {
                if (_abilityStateWithDurationView != null)
                {
                    _abilityStateWithDurationView.SetDuration(_abilityStateWithDuration.Cooldown);
                }
            }
        }

        private void OnEnable()
        {
            if (_abilityStateWithDuration != null && _abilityStateWithDurationView != null)
            {
                // On each activation the maximum is reset to the time left, replacing the Cooldown
                // set in Init. With 3 s left, the bar starts full at 3 of 3 and counts down.
                _abilityStateWithDurationView.SetDuration(_abilityStateWithDuration.TimeRemaining);
                _abilityStateWithDurationView.SetTimeRemaining(_abilityStateWithDuration.TimeRemaining);
            }
        }

        /// <summary>
        /// Remaining time is polled every frame after Update.
        /// </summary>
        private void LateUpdate()
        {
            if (_abilityStateWithDuration != null && _abilityStateWithDurationView != null)
            {
                _abilityStateWithDurationView.SetTimeRemaining(_abilityStateWithDuration.TimeRemaining);
            }
        }
    }
}
