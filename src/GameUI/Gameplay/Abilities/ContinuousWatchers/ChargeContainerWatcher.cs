/*
 * Binds an ability's charge container to a ChargeContainerView. Init sets the fixed maximums,
 * subscribes to charge count changes and syncs the current count. The cooldown has no event here,
 * so LateUpdate polls it every frame.
 */
using Game.Abilities;
using Game.Abilities.States.Charges;
using UnityEngine;

namespace GameUI.Gameplay.Abilities.ContinuousWatchers
{
    public class ChargeContainerWatcher : AbilityContinouosWatcher
    {
        [SerializeField] private ChargeContainerView _chargeContainerView;

        private ChargeContainer _chargeContainer;

        public override void Init(NetworkAbilityCustomizable ability)
        {
            // If the view or the container is missing, nothing is subscribed and LateUpdate does
            // nothing.
            _chargeContainer = ability.ChargeContainer;
            if (_chargeContainerView != null && _chargeContainer != null)
            {
                _chargeContainerView.SetMaxCharges(_chargeContainer.MaxCharges);
                _chargeContainerView.SetRegenerationPeriod(_chargeContainer.RegenerationPeriod);

                _chargeContainer.ChargesCountChanged += OnChargesCountChanged;
                // Called directly so the view shows the current charges before any change event
                // arrives.
                OnChargesCountChanged(_chargeContainer.Charges);
            }
        }

        private void LateUpdate()
        {
            if (_chargeContainerView != null && _chargeContainer != null)
            {
                _chargeContainerView.SetCurrentCooldown(_chargeContainer.RegenerationCooldown);
            }
        }

        /// <summary>
        /// Unsubscribing stops the container from calling into this destroyed component.
        /// </summary>
        private void OnDestroy()
        {
            if (_chargeContainer != null)
            {
                _chargeContainer.ChargesCountChanged -= OnChargesCountChanged;
            }
        }

        private void OnChargesCountChanged(int charges)
        {
            if (_chargeContainerView != null)
            {
                // The view is given the container's current Charges, not the event argument.
                _chargeContainerView.SetCharges(_chargeContainer.Charges);
            }
        }
    }
}
