/*
 * Forwards a float to a set of ValueViewDelegates, either at once or after a delay. SetDelayed
 * stores a target, resets the countdown to _delay and enables the component so that Update runs.
 * Once the countdown drops below zero, Update commits the target through CurrentValue. The
 * CurrentValue setter pushes a non-null value, clears the pending target and countdown, and
 * disables the component, so an immediate set cancels a pending delayed one.
 */
namespace GameUI.Tools.DelayedViewDelegates
{
    using UnityEngine;
    using UnityEngine.UI;
    using GameUI.Tools.ValueViewDelegates;


    public class DelayedFloatViewDelegate : MonoBehaviour
    {
        [SerializeField]
        private ValueViewDelegate[] _valueViewDelegates;

        [SerializeField]
        private float _delay;

        private float? _currentValue;
        public float? CurrentValue
        {
            get
            {
                return _currentValue;
            }
            set
            {
                if (value != null)
                {
                    _valueViewDelegates.SetCurrent(value.Value);
                }

                _currentValue = value;
                _targetValue = null;

                _remainingTime = 0f;

                enabled = false;
            }
        }

        private float? _targetValue;
        public float? TargetValue
        {
            get
            {
                return _targetValue;
            }
            set
            {
                _targetValue = value;
            }
        }

        private float _remainingTime;

        public void SetDelayed(float value)
        {
            _remainingTime = _delay;
            _targetValue = value;
            enabled = true;
        }

        public void SetMax(float max)
        {
            _valueViewDelegates.SetMax(max);
        }

        private void Update()
        {
            // The test is strictly below zero, so with _delay 0 the first Update only subtracts
            // deltaTime and the commit comes on the next frame.
            if (_remainingTime < 0)
            {   
                CurrentValue = _targetValue;
                return;
            }

            _remainingTime -= Time.deltaTime;
        }
    }
}
