/*
 * Stores a display sensitivity value, its allowed minimum and maximum and a slider step count in
 * PlayerPrefs. The constructor reads each key with a default, repairs an inverted range or a
 * nonpositive count, clamps the value into range and flushes. Setters drop input that would break
 * min <= max, min <= value <= max or count >= 1, and ignore writes that change nothing. Otherwise
 * they store, save and raise OnUpdated, and a border change re-clamps the value before saving.
 */
using UnityEngine;

namespace Game.Core
{
    public class DisplaySensitivitySettings : GameSettings
    {
        #region Constants
        
        private const float DEFAULT_MAX_DISPLAY_SENSITIVITY = 2;

        private const float DEFAULT_MIN_DISPLAY_SENSITIVITY = 0.5f;

        private const int DEFAULT_SLIDER_POSITION_COUNT = 11;

        private const float DEFAULT_DISPLAY_SENSITIVITY = 1;

        private const string MAX_DISPLAY_SENSITIVITY_KEY = "MaxDisplaySensitivity";

        private const string MIN_DISPLAY_SENSITIVITY_KEY = "MinDisplaySensitivity";

        private const string SLIDER_POSITION_COUNT_KEY = "SliderPositionCount";

        /// <summary>
        /// Saved data lives under these exact key strings, so changing one makes existing saved
        /// values unreadable and the default is used instead.
        /// </summary>
        private const string DISPLAY_SENSITIVITY_KEY = "DisplaySensivity";
        
        #endregion

        #region Private fields

        // Display sensitivity borders

        private float _maxValue;

        private float _minValue;

        // Slider control
        
        private int _sliderPositionCount;

        // Value

        private float _value;

        #endregion

        public DisplaySensitivitySettings()
        {
            _maxValue = PlayerPrefs.GetFloat(MAX_DISPLAY_SENSITIVITY_KEY, DEFAULT_MAX_DISPLAY_SENSITIVITY);
            _minValue = PlayerPrefs.GetFloat(MIN_DISPLAY_SENSITIVITY_KEY, DEFAULT_MIN_DISPLAY_SENSITIVITY);
            _value = PlayerPrefs.GetFloat(DISPLAY_SENSITIVITY_KEY, DEFAULT_DISPLAY_SENSITIVITY);

            // Borders are repaired before clamping because the clamp needs min <= max; e.g. stored
            // min 3, max 2 and value 5 become min 0.5, max 2 and value 2.
            ValidateDisplaySensitivityBorders();
            ClampDisplaySensitivityValue();

            _sliderPositionCount = PlayerPrefs.GetInt(SLIDER_POSITION_COUNT_KEY, DEFAULT_SLIDER_POSITION_COUNT);

            ValidateSliderPositionCount();

            // Flushes whatever the repairs and the clamp rewrote.
            PlayerPrefs.Save();
        }

        // Properties

        public float MaxValue
        {
            get { return _maxValue; }
            set
            {
                // A maximum below the current minimum is dropped without notice. E.g. with range
                // 0.5 to 2 and value 1.8, setting 1.5 is accepted and the clamp lowers the value
                // to 1.5.
                var isValid = IsMaxDisplaySensitivityValid(value);
                if (!isValid)
                    return;

                if (_maxValue != value)
                {
                    _maxValue = value;
                    PlayerPrefs.SetFloat(MAX_DISPLAY_SENSITIVITY_KEY, _maxValue);
                    ClampDisplaySensitivityValue();
                    PlayerPrefs.Save();

                    OnUpdated();
                }
            }
        }

        public float MinValue
        {
            get { return _minValue; }
            set
            {
                // A minimum above the current maximum is dropped; raising it above the current
                // value pulls the value up through the clamp.
                var isValid = IsMinDisplaySensitivityValid(value);
                if (!isValid)
                    return;

                if (_minValue != value)
                {
                    _minValue = value;
                    PlayerPrefs.SetFloat(MIN_DISPLAY_SENSITIVITY_KEY, _minValue);
                    ClampDisplaySensitivityValue();
                    PlayerPrefs.Save();

                    OnUpdated();
                }
            }
        }

        public int SliderPositionCount
        {
            get { return _sliderPositionCount; }
            set
            {
                // Counts below 1 are dropped.
                var isValid = IsSliderPositionCountValid(value);
                if (!isValid)
                    return;

                if (_sliderPositionCount != value)
                {
                    _sliderPositionCount = value;
                    PlayerPrefs.SetInt(SLIDER_POSITION_COUNT_KEY, _sliderPositionCount);
                    PlayerPrefs.Save();

                    OnUpdated();
                }
            }
        }

        public float Value
        {
            get { return _value; }
            set
            {
                // Out-of-range input is rejected, not clamped, so the old value stays.
                var isValid = IsDisplaySensitivityValid(value);
                if (!isValid)
                    return;

                if (_value != value)
                {
                    _value = value;
                    PlayerPrefs.SetFloat(DISPLAY_SENSITIVITY_KEY, _value);
                    PlayerPrefs.Save();

                    OnUpdated();
                }
            }
        }

        // Public methods

        public override void Save()
        {
            PlayerPrefs.Save();
        }
        
        /// <summary>
        /// Sets both borders at once, which allows moving the range past itself: going from 0.5–2
        /// to 3–4, setting MinValue to 3 alone fails because 3 &gt; 2, while this call accepts it.
        /// </summary>
        public void SetSensitivityBorders(float minValue, float maxValue)
        {
            if (_maxValue == maxValue && _minValue == minValue)
                return;

            // Equal borders are allowed and pin the value to that single number.
            var isValid = maxValue >= minValue;
            if (!isValid)
                return;

            _maxValue = maxValue;
            _minValue = minValue;

            PlayerPrefs.SetFloat(MAX_DISPLAY_SENSITIVITY_KEY, _maxValue);
            PlayerPrefs.SetFloat(MIN_DISPLAY_SENSITIVITY_KEY, _minValue);
            ClampDisplaySensitivityValue();
            PlayerPrefs.Save();

            OnUpdated();
        }
        
        // Private methods

        private void ValidateDisplaySensitivityBorders()
        {
            // Only an inverted range is reset; the caller flushes the writes.
            if (_minValue > _maxValue)
            {
                _maxValue = DEFAULT_MAX_DISPLAY_SENSITIVITY;
                _minValue = DEFAULT_MIN_DISPLAY_SENSITIVITY;

                PlayerPrefs.SetFloat(MAX_DISPLAY_SENSITIVITY_KEY, _maxValue);
                PlayerPrefs.SetFloat(MIN_DISPLAY_SENSITIVITY_KEY, _minValue);
            }
        }

        private void ValidateSliderPositionCount()
        {
            // Zero or negative stored counts fall back to 11 positions.
            if (_sliderPositionCount <= 0)
            {
                _sliderPositionCount = DEFAULT_SLIDER_POSITION_COUNT;

                PlayerPrefs.SetInt(SLIDER_POSITION_COUNT_KEY, _sliderPositionCount);
            }
        }

        private bool IsMaxDisplaySensitivityValid(float value)
        {
            return value >= _minValue;
        }

        private bool IsMinDisplaySensitivityValid(float value)
        {
            return value <= _maxValue;
        }

        private bool IsSliderPositionCountValid(int value)
        {
            return value >= 1;
        }

        private bool IsDisplaySensitivityValid(float value)
        {
            return value >= _minValue && value <= _maxValue;
        }

        private void ClampDisplaySensitivityValue()
        {
            // Rewrites the key even when the value did not move; each caller saves afterwards.
            _value = Mathf.Clamp(_value, _minValue, _maxValue);
            PlayerPrefs.SetFloat(DISPLAY_SENSITIVITY_KEY, _value);
        }
    }
}
