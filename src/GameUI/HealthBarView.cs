/*
 * Renders a health bar through arrays of value and bool view delegates, plus one optional
 * DelayedFloatViewDelegate that trails HP. Max HP goes to both value arrays and the delayed
 * delegate, while heal limit and current HP are set separately. Marking the bar unavailable also
 * sets every shown value to zero. Damage moves only the delayed delegate, through SetDelayed, and
 * healing either snaps it up or sets its target.
 */
using GameUI.Tools.BoolViewDelegates;
using GameUI.Tools.DelayedViewDelegates;
using GameUI.Tools.ValueViewDelegates;
using UnityEngine;

namespace GameUI
{
    public class HealthBarView : MonoBehaviour
    {
        [SerializeField]
        private ValueViewDelegate[] _healLimitViewDelegates;

        [SerializeField]
        private ValueViewDelegate[] _hitPointsViewDelegates;

        [SerializeField]
        private BoolViewDelegate[] _availabilityViewDelegates;

        [SerializeField]
        private BoolViewDelegate[] _healLimitAchievedViewDelegates;

        [SerializeField]
        private DelayedFloatViewDelegate _damageDelayedFloatViewDelegate;

        public void SetNewDamageController(float maxHP, float healLimit, float hp)
        {
            SetMaxHP(maxHP);

            _healLimitViewDelegates.SetCurrent(healLimit);
            _hitPointsViewDelegates.SetCurrent(hp);

            // The delayed delegate is optional, and every method here skips it when it is
            // unassigned.
            if (_damageDelayedFloatViewDelegate != null)
            {
                _damageDelayedFloatViewDelegate.CurrentValue = hp;
            }
        }

        public void SetMaxHP(float maxHP)
        {
            _healLimitViewDelegates.SetMax(maxHP);
            _hitPointsViewDelegates.SetMax(maxHP);

            if (_damageDelayedFloatViewDelegate != null)
            {
                _damageDelayedFloatViewDelegate.SetMax(maxHP);
            }
        }

        public void SetHealLimit(float healLimit)
        {
            _healLimitViewDelegates.SetCurrent(healLimit);
        }

        public void SetCurrentHP(float currentHP)
        {
            _hitPointsViewDelegates.SetCurrent(currentHP);
        }

        public void SetCurrentHPAfterDamaged(float currentHP)
        {
            if (_damageDelayedFloatViewDelegate != null)
            {
                _damageDelayedFloatViewDelegate.SetDelayed(currentHP);
            }
        }

        public void SetCurrentHPAfterHealed(float currentHP)
        {
            if (_damageDelayedFloatViewDelegate == null)
            {
                return;
            }

            // Snaps CurrentValue when it has no value yet or is below the new HP. With current 40,
            // healing to 60 jumps straight to 60. With current 70, healing to 60 only sets
            // TargetValue to 60.
            if (!_damageDelayedFloatViewDelegate.CurrentValue.HasValue
                || _damageDelayedFloatViewDelegate.CurrentValue.HasValue && _damageDelayedFloatViewDelegate.CurrentValue < currentHP)
            {
                _damageDelayedFloatViewDelegate.CurrentValue = currentHP;
            }
            else
            {
                _damageDelayedFloatViewDelegate.TargetValue = currentHP;
            }
        }

        public void SetDamageControllerAvailability(bool available)
        {
            _availabilityViewDelegates.SetBool(available);

            // With no controller, all values drop to 0 so the previous controller's numbers do not
            // stay on screen.
            if (!available)
            {
                _healLimitViewDelegates.SetCurrent(0);
                _hitPointsViewDelegates.SetCurrent(0);

                if (_damageDelayedFloatViewDelegate != null)
                {
                    _damageDelayedFloatViewDelegate.CurrentValue = 0;
                }
            }
        }

        public void SetHealLimitAchieved(bool achieved)
        {
            _healLimitAchievedViewDelegates.SetBool(achieved);
        }
    }
}
