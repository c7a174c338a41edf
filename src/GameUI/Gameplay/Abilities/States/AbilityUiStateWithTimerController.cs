/*
 * UI for a state with a timer. The view's range is set once, from InitialTime, in Init, and the
 * remaining time is updated on enable and every frame.
 */
using Game.Abilities.States;
using UnityEngine;

namespace GameUI.Gameplay.Abilities.States
{
    public class AbilityUiStateWithTimerController : AbilityUiStateController
    {
        [SerializeField] private AbilityUiStateWithDurationView _abilityStateWithDurationView;


        private AbilityStateWithTimer _abilityStateWithTimer;


        public override void Init(AbilityCustomizableController abilityController, AbilityState state)
        {
            base.Init(abilityController, state);

            _abilityStateWithTimer = state as AbilityStateWithTimer;
            // The assignment inside the condition sets enabled to whether the cast succeeded, and
            // the body runs only when it did.
            if (enabled = _abilityStateWithTimer != null)
            {
                if (_abilityStateWithDurationView != null)
                {
                    // Unlike the other state controllers, the maximum is not reset on enable, so
                    // the range stays at InitialTime.
                    _abilityStateWithDurationView.SetDuration(_abilityStateWithTimer.InitialTime);
                }
            }
        }

        private void OnEnable()
        {
            if (_abilityStateWithTimer != null && _abilityStateWithDurationView != null)
            {
                // Refreshed on activation so the first frame already shows the remaining time.
                _abilityStateWithDurationView.SetTimeRemaining(_abilityStateWithTimer.RemainingTime);
            }
        }

        /// <summary>
        /// Remaining time is polled every frame after Update.
        /// </summary>
        private void LateUpdate()
        {
            if (_abilityStateWithTimer != null && _abilityStateWithDurationView != null)
            {
                _abilityStateWithDurationView.SetTimeRemaining(_abilityStateWithTimer.RemainingTime);
            }
        }
    }
}
