/*
 * UI for a state with a fixed duration. The view's range is the state's Duration, and it is
 * updated from the remaining time each frame. It can post the ready sound when the state's object
 * is hidden.
 */
using Game.Abilities.States;
using Game.Mail;
using UnityEngine;

namespace GameUI.Gameplay.Abilities.States
{
    public class AbilityUiStateWithDurationController : AbilityUiStateController
    {
        [SerializeField] private AbilityUiStateWithDurationView _abilityStateWithDurationView;
        [Tooltip("Sound for ability recharging")]
        [SerializeField] private bool _playSoundOnDisable;

        private AbilityStateWithDuration _abilityStateWithDuration;


        public override void Init(AbilityCustomizableController abilityController, AbilityState state)
        {
            base.Init(abilityController, state);

            _abilityStateWithDuration = state as AbilityStateWithDuration;

            // This is disabled when the state is not an AbilityStateWithDuration.
            enabled = _abilityStateWithDuration != null;
        }

        /// <summary>
        /// Runs when AbilityCustomizableController activates this state's object. It refreshes the
        /// view so the first frame is already correct.
        /// </summary>
        private void OnEnable()
        {
            if (_abilityStateWithDuration != null && _abilityStateWithDurationView != null)
            {
                _abilityStateWithDurationView.SetDuration(_abilityStateWithDuration.Duration);
                _abilityStateWithDurationView.SetTimeRemaining(_abilityStateWithDuration.TimeRemaining);
            }
        }

        /// <summary>
        /// Fires when this object is deactivated on leaving the state, and also when it is
        /// destroyed while active. It does not fire if Init disabled the component.
        /// </summary>
        private void OnDisable()
        {
            if (_playSoundOnDisable)
            {
                MailMessenger.AddMessageToInbox(new PlaySoundMailMessage(BattleSoundType.AbilityIsReady));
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
