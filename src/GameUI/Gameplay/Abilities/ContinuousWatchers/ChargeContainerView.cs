/*
 * Passes the charge count and the regeneration cooldown to two sets of value view delegates as
 * maximum and current values. It posts the ready sound when the charge count rises.
 */
using UnityEngine;
using GameUI.Tools.ValueViewDelegates;
using Game.Mail;

namespace GameUI.Gameplay.Abilities.ContinuousWatchers
{
    public class ChargeContainerView : MonoBehaviour
    {
        [SerializeField] private ValueViewDelegate[] _chargeViewDelegates;
        [SerializeField] private ValueViewDelegate[] _regenerationViewDelegates;

        private int _chargesCount;

        public void SetMaxCharges(int maxCharges)
        {
            _chargeViewDelegates.SetMax(maxCharges);
            // The count starts at the maximum, so the first SetCharges call at or below the
            // maximum plays no sound.
            _chargesCount = maxCharges;
        }

        public void SetCharges(int charges)
        {
            _chargeViewDelegates.SetCurrent(charges);
            // For example, 1 to 2 charges plays the sound, while 2 to 2 or 2 to 1 does not.
            if (_chargesCount < charges)
            {
                MailMessenger.AddMessageToInbox(new PlaySoundMailMessage(BattleSoundType.AbilityIsReady));
            }

            _chargesCount = charges;
        }

        public void SetRegenerationPeriod(float regenerationPeriod)
        {
            _regenerationViewDelegates.SetMax(regenerationPeriod);
        }

        /// <summary>
        /// The regenerated time is shown as the current value against the regeneration period set
        /// as the maximum.
        /// </summary>
        public void SetCurrentCooldown(float regeneratedTime)
        {
            _regenerationViewDelegates.SetCurrent(regeneratedTime);
        }
    }
}
