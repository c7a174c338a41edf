/*
 * Displays one trait row: its icon, name, numeric value, gain delta, and two fill bars for the
 * current and next values. SetData only queues data, and Update applies every queued item in
 * order. Each application first stops running coroutines, so only the last item's animations
 * survive. The data's command decides whether the bars and value jump, tween over a fixed
 * duration, or are forced full. Every path sets an animator state integer and then fires the
 * change trigger.
 */
namespace MVCS.View.Upgrade
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using GameUI.UI;
    using UnityEngine;
    using UnityEngine.UI;

    public class TraitItemWidget : MonoBehaviour
    {
        /// <summary>
        /// Hashed once, so each SetAnimatorState call avoids hashing the parameter names again.
        /// </summary>
        private static readonly int StateParameter = Animator.StringToHash("TraitState");
        private static readonly int ChangeStateTrigger = Animator.StringToHash("ChangeState");
        /// <summary>
        /// SetData fills this queue and Update drains it, so data is applied on the widget's next
        /// Update rather than at the call.
        /// </summary>
        private readonly Queue<TraitData> _unuppliedData = new Queue<TraitData>();

        [SerializeField] private Animator _animator;
        [SerializeField] private Text _traitNameText;
        [SerializeField] private FormattedText _valueText;
        [SerializeField] private FormattedText _deltaText;
        [SerializeField] private GameObject _deltaGlow;
        [SerializeField] private Image _traitIcon;
        [SerializeField] private Image _currentBar;
        [SerializeField] private Image _nextBar;
        [SerializeField] private TraitPresetCollection _presets;
        /// <summary>
        /// Fraction of the minimum value that Normalize uses as the bars' zero point.
        /// </summary>
        [SerializeField] private float _startValueOffset = 0.4f;
        [SerializeField] private float _advanceDuration = 0.5f;

        public void SetData(TraitData data)
        {
            _unuppliedData.Enqueue(data);
        }

        private void Update()
        {
            while (_unuppliedData.Count > 0)
            {
                ApplyData(_unuppliedData.Dequeue());
            }
        }

        private void ApplyData(TraitData data)
        {
            // Cancels any bar or value tween left from earlier data, so two coroutines never drive
            // the same bar or text.
            StopAllCoroutines();

            var preset = _presets.Find(data.Type);
            // A missing preset or unit gives empty unit text; a missing preset also blanks the
            // icon and the name.
            var unit = (preset != null && !string.IsNullOrEmpty(preset.Unit)) ? Game.Localization.Localization.GetText(preset.Unit, true) : string.Empty;
            _traitIcon.sprite = preset != null ? preset.Icon : null;
            _traitNameText.text = preset != null ? Game.Localization.Localization.GetText(preset.Name, false) : string.Empty;

            var current = Normalize(data.Value, data.MinValue, data.MaxValue);
            var next = Normalize(data.NextValue, data.MinValue, data.MaxValue);
            // Only the current value is compared with the maximum, not the next one.
            var maximized = Mathf.Approximately(data.Value, data.MaxValue);

            SetValue(data.Value, unit);

            switch (data.Command)
            {
                case TraitCommand.Init:
                    SetBars(current, next);
                    SetAnimatorState(maximized ? AnimatorState.Maximized : AnimatorState.Idle);
                    break;
                case TraitCommand.Set:
                    // The bars tween over time, while the delta and the animator state are set
                    // immediately.
                    StartCoroutine(AdvanceBars(current, next, maximized));
                    SetDelta(data.Value, data.NextValue, unit);
                    SetAnimatorState(maximized ? AnimatorState.Maximized : AnimatorState.Idle);
                    break;
                case TraitCommand.Progress:
                    SetBars(current, next);
                    SetDelta(data.Value, data.NextValue, unit);
                    SetAnimatorState(maximized ? AnimatorState.Maximized : AnimatorState.InProgress);
                    break;
                case TraitCommand.Advance:
                    SetBars(current, next);
                    StartCoroutine(AdvanceValue(data.Value, data.NextValue, unit));
                    SetAnimatorState(maximized ? AnimatorState.Maximized : AnimatorState.Advanced);
                    break;
                case TraitCommand.ForceMax:
                    // Both bars are filled completely whatever the data's values are; only the
                    // value text above reflects the data.
                    SetBars(1, 1);
                    SetAnimatorState(AnimatorState.Maximized);
                    break;
            }
        }

        /// <summary>
        /// Example with offset 0.4, min 10 and max 20: the zero point is 4 and the span is 16.
        /// Value 10 then maps to 0.375 and value 20 maps to 1. A span of zero or less returns 0.
        /// </summary>
        private float Normalize(float value, float min, float max)
        {
            min *= _startValueOffset;
            var delta = max - min;
            return delta > 0 ? (value - min)/delta : 0;
        }

        private void SetDelta(float current, float next, string unit)
        {
            // Decreases are clamped to zero, and a zero gain also hides the delta text and the
            // glow.
            var delta = Mathf.Max(next - current, 0);
            _deltaText.Apply(UIUtils.GetFormatedStringForBigValues(delta), unit);
            var hasGain = delta > 0;
            _deltaGlow.SetActive(hasGain);
            _deltaText.gameObject.SetActive(hasGain);
        }

        private void SetBars(float current, float next)
        {
            _currentBar.fillAmount = current;
            _nextBar.fillAmount = next;
        }

        /// <summary>
        /// After the current bar finishes, a maximized trait snaps the next bar and re-sends the
        /// Maximized state; otherwise the next bar tweens as well.
        /// </summary>
        private IEnumerator AdvanceBars(float current, float next, bool maximized)
        {
            yield return AnimateBar(_currentBar, current);
            if (maximized)
            {
                SetAnimatorState(AnimatorState.Maximized);
                _nextBar.fillAmount = next;
            }
            else
            {
                yield return AnimateBar(_nextBar, next);
            }
        }

        /// <summary>
        /// Linear tween from the bar's present fill to the target over _advanceDuration. Each frame
        /// writes the value before advancing it, and the final assignment snaps to the exact
        /// target. A duration of zero or less skips the loop entirely.
        /// </summary>
        private IEnumerator AnimateBar(Image bar, float target)
        {
            var remainTime = _advanceDuration;
            var currentValue = bar.fillAmount;
            var speed = (target - currentValue)/_advanceDuration;
            while (remainTime > 0)
            {
                bar.fillAmount = currentValue;
                currentValue += speed*Time.deltaTime;
                remainTime -= Time.deltaTime;
                yield return null;
            }
            bar.fillAmount = target;
        }

        /// <summary>
        /// Counts the shown value up from current to next while the delta shrinks toward zero. At
        /// the end it shows next and restores the full delta measured from the original current.
        /// </summary>
        private IEnumerator AdvanceValue(float current, float next, string unit)
        {
            var remainTime = _advanceDuration;
            var speed = (next - current)/_advanceDuration;
            var currentValue = current;
            while (remainTime > 0)
            {
                SetValue(currentValue, unit);
                SetDelta(currentValue, next, unit);
                currentValue += speed*Time.deltaTime;
                remainTime -= Time.deltaTime;
                yield return null;
            }
            SetValue(next, unit);
            SetDelta(current, next, unit);
        }

        private void SetValue(float value, string unit)
        {
            _valueText.Apply(UIUtils.GetFormatedStringForBigValues(value), unit);
        }

        private void SetAnimatorState(AnimatorState state)
        {
            // The integer selects the state and the trigger makes the animator react to it. By
            // enum order, the integers run from Idle as 0 to Maximized as 3.
            _animator.SetInteger(StateParameter, (int)state);
            _animator.SetTrigger(ChangeStateTrigger);
        }

        private enum AnimatorState
        {
            Idle,
            Advanced,
            InProgress,
            Maximized
        }
    }
}
