/*
 * Adds a charge pool to a duration ability: the pool starts full, each activation spends one
 * charge, and one charge comes back every _chargeRegenerationTime seconds. LateUpdate refills at
 * most one charge per frame while the pool is below its maximum. A start is denied when no charge
 * is left or the next action time has not come. With _reloadChargeWhileInUse off, regeneration is
 * pushed back by the time the ability stays active. When the ability view supports charges, it is
 * kept in step with the count and the reload progress.
 */
using UnityEngine;

namespace Game.Abilities
{
    public class NetworkAbilityWithCharges : NetworkAbilityWithDuration
    {
        [SerializeField]
        float _chargeRegenerationTime;

        [SerializeField]
        int _maxChargesCount;

        [SerializeField]
        bool _reloadChargeWhileInUse;

        int _charges;
        float _nextChargeRegenerateTime;
        AbilityViewWithCharges _abilityUI;

        public override float actionTimeUI
        {
            // While active this reports the configured _duration. Otherwise it reports the wait
            // until a use is possible: with a charge left only _nextActionTime counts, and without
            // one the later of that time and the next charge.
            get {
                if (active)
                    return _duration;

                float timeLeftToExec = _nextActionTime - Time.realtimeSinceStartup;
                if (_charges > 0)
                    return timeLeftToExec;

                float timeLeftToRegenerate = _nextChargeRegenerateTime - Time.realtimeSinceStartup;
                return Mathf.Max(timeLeftToRegenerate, timeLeftToExec);
            }
        }

        protected override void Awake()
        {
            _charges = _maxChargesCount;
            base.Awake();
        }

        protected override void LateUpdate()
        {
            if (_charges < _maxChargesCount && _nextChargeRegenerateTime < Time.realtimeSinceStartup)
                IncreaseCharge();

            base.LateUpdate();
        }

        protected override void OnUIActivated()
        {
            _abilityUI = abilityView as AbilityViewWithCharges;
            if (_abilityUI != null)
            {
                _abilityUI.SetMaxCharges(_maxChargesCount);
                _abilityUI.SetCharges(_charges);
            }
            base.OnUIActivated();
        }

        /// <summary>
        /// Denies the start when the pool is empty or _nextActionTime has not been reached; an
        /// earlier denial is kept.
        /// </summary>
        protected override void OnBeforeStartAbility(ref bool isStartDenied)
        {
            isStartDenied = isStartDenied || _charges <= 0;
            isStartDenied = isStartDenied || Time.realtimeSinceStartup < _nextActionTime;
        }

        protected override void UpdateState()
        {
            // base.UpdateState runs first so that _active and endTime are current before a charge
            // is spent.
            base.UpdateState();
            if (_active)
                DecreaseCharge();
            else if (_abilityUI != null)
                _abilityUI.ResumeChargeReloading();
        }

        private void IncreaseCharge()
        {
            ++_charges;
            _nextChargeRegenerateTime = Time.realtimeSinceStartup + _chargeRegenerationTime;
            if (_abilityUI == null)
                return;

            _abilityUI.SetCharges(_charges);
            // Reload progress is shown only while charges are still missing.
            if (_maxChargesCount != _charges)
                _abilityUI.ShowChargeReloading(_chargeRegenerationTime);
        }

        private void DecreaseCharge()
        {
            --_charges;
            // Regeneration starts only when the first charge leaves a full pool; later spends keep
            // the running countdown.
            if ((_maxChargesCount - _charges) == 1)
                _nextChargeRegenerateTime = Time.realtimeSinceStartup + _chargeRegenerationTime;

            // With regeneration of 10 s and 3 s of activity left at t = 100 from a full pool, the
            // next charge comes at 110 + 3 = 113.
            if (!_reloadChargeWhileInUse)
                _nextChargeRegenerateTime += endTime - Time.realtimeSinceStartup;
            if (_abilityUI == null)
                return;

            _abilityUI.SetCharges(_charges);
            if ((_maxChargesCount - _charges) == 1)
                _abilityUI.ShowChargeReloading(_chargeRegenerationTime);

            if (!_reloadChargeWhileInUse)
                _abilityUI.PauseChargeReloading();
        }
    }
}
