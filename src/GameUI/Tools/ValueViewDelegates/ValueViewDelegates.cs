/*
 * Pushes a numeric value and its maximum into interchangeable Unity views: a slider, a text label,
 * an image fill range, a row of toggled game objects, or the holder's own active state. Callers
 * keep arrays of the abstract base, and the array extensions pass one SetMax or SetCurrent call to
 * each element. Inside each view, one overload converts to the type the view actually uses: int
 * overloads cast to float, or float overloads round to int through UIUtils.RoundToInt with a
 * serialized rule. Views that read their maximum while setting the current value need SetMax
 * called first.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.UI;
using Solvovel.App.Utils.Extensions;

namespace GameUI.Tools.ValueViewDelegates 
{
    /// <summary>
    /// Defaults make SetMax do nothing, so views that only show the current value can ignore the
    /// maximum. Every view must implement both SetCurrent overloads.
    /// </summary>
    public abstract class ValueViewDelegate : MonoBehaviour
    {
        public virtual void SetMax(int max)
        {
        }

        public virtual void SetMax(float max)
        {
        }

        public abstract void SetCurrent(int value);
        public abstract void SetCurrent(float value);
    }

    public static class ValueViewDelegateExtensions
    {
        /// <summary>
        /// Each extension returns quietly on a null array and skips null entries, so partly
        /// assigned inspector arrays are tolerated.
        /// </summary>
        public static void SetMax(this ValueViewDelegate[] valueViewDelegates, int max)
        {
            if (valueViewDelegates == null) return;

            foreach (var viewDelegate in valueViewDelegates)
                if (viewDelegate != null)
                    viewDelegate.SetMax(max);
        }

        public static void SetMax(this ValueViewDelegate[] valueViewDelegates, float max)
        {
            if (valueViewDelegates == null) return;

            foreach (var viewDelegate in valueViewDelegates)
                if (viewDelegate != null)
                    viewDelegate.SetMax(max);
        }

        public static void SetCurrent(this ValueViewDelegate[] valueViewDelegates, int value)
        {
            if (valueViewDelegates == null) return;

            foreach (var viewDelegate in valueViewDelegates)
                if (viewDelegate != null)
                    viewDelegate.SetCurrent(value);
        }

        public static void SetCurrent(this ValueViewDelegate[] valueViewDelegates, float value)
        {
            if (valueViewDelegates == null) return;

            foreach (var viewDelegate in valueViewDelegates)
                if (viewDelegate != null)
                    viewDelegate.SetCurrent(value);
        }
    }

    public class SliderValueViewDelegate : ValueViewDelegate
    {
        [SerializeField]
        private Slider _slider;
        [SerializeField]
        private bool _inverse;

        public override void SetMax(int max)
        {
            SetMax((float)max);
        }

        public override void SetMax(float max)
        {
            _slider.maxValue = max;
        }

        public override void SetCurrent(int value)
        {
            SetCurrent((float)value);
        }

        public override void SetCurrent(float value)
        {
            // Inverse mode shows the remainder against the slider's current maxValue: max 10 and
            // value 3 put the slider at 7. SetMax must therefore run first.
            _slider.value = _inverse ? _slider.maxValue - value : value;
        }
    }


    public class TextIntValueViewDelegate : ValueViewDelegate
    {
        [SerializeField]
        private Text _text;
        [SerializeField]
        private UIUtils.RoundRule _roundRule;
 
        public override void SetCurrent(int value)
        {
            _text.text = value.ToString();
        }

        public override void SetCurrent(float value)
        {
            // The value is rounded by the serialized rule before display, so 2.4 with Ceiling
            // shows "3".
            int roundedValue = UIUtils.RoundToInt(value, _roundRule);
            SetCurrent(roundedValue);
        }
    }

    public class ImageFloatValueViewDelegate : ValueViewDelegate
    {
        [SerializeField]
        private ImageFloatValueRange _imageFloatValueRange;
        [SerializeField]
        private bool _inverseFilling = false;

        public override void SetMax(int max)
        {
            SetMax((float)max);
        }

        public override void SetMax(float max)
        {
            _imageFloatValueRange.max = max;
        }

        public override void SetCurrent(int value)
        {
            SetCurrent((float)value);
        }

        public override void SetCurrent(float value)
        {
            // Inverse filling subtracts from the range's stored max: max 10 and value 3 give 7. It
            // depends on SetMax having run.
            _imageFloatValueRange.floatValue = _inverseFilling ? _imageFloatValueRange.max - value : value;
        }
    }

    public class GameObjectsIntValueViewDelegate : ValueViewDelegate
    {
        [SerializeField]
        private GameObject[] _maxValueGameObjects = null;
        [SerializeField]
        private GameObject[] _currentValueGameObjects = null;
        [SerializeField]
        private UIUtils.RoundRule _roundRule;

        public override void SetMax(int max)
        {
            if (_maxValueGameObjects == null)
                return;
            // The first max objects are shown and the rest hidden: max 3 over five objects
            // activates indices 0 to 2. A max of zero or below hides them all.
            for (int tIndex = 0; tIndex < _maxValueGameObjects.Length; ++tIndex)
                _maxValueGameObjects[tIndex].TrySetActive(tIndex < max);
        }

        public override void SetMax(float max)
        {
            SetMax(UIUtils.RoundToInt(max, _roundRule));
        }

        public override void SetCurrent(int value)
        {
            if (_currentValueGameObjects == null)
                return;
            // Same pattern for the current value: value 2 activates indices 0 and 1 of the
            // current-value objects.
            for (int tIndex = 0; tIndex < _currentValueGameObjects.Length; ++tIndex)
                _currentValueGameObjects[tIndex].TrySetActive(tIndex < value);
        }

        public override void SetCurrent(float value)
        {
            SetCurrent(UIUtils.RoundToInt(value, _roundRule));
        }
    }

    public class CurrentMaximumComparisonIntViewDelagate : ValueViewDelegate
    {
        [SerializeField, Tooltip("First parameter - current, Second parameter - max")]
        private Game.Utils.ComparisonUtils.ComparisonRule _compareRule;

        [SerializeField]
        private UIUtils.RoundRule _roundRule;

        /// <summary>
        /// Both values are cached so that each setter re-runs the comparison with the latest value
        /// of the other. Until a setter assigns them, both start at 0.
        /// </summary>
        private int _max;
        private int _current;

        public override void SetMax(int max)
        {
            _max = max;
            // Toggles this component's own GameObject. The setters do not check whether it is
            // active, so later calls can still reactivate it.
            gameObject.SetActive(Game.Utils.ComparisonUtils.Compare(_current, _max, _compareRule));
        }

        public override void SetMax(float max)
        {
            SetMax(UIUtils.RoundToInt(max, _roundRule));
        }

        public override void SetCurrent(int value)
        {
            _current = value;
            gameObject.SetActive(Game.Utils.ComparisonUtils.Compare(_current, _max, _compareRule));
        }

        public override void SetCurrent(float value)
        {
            SetCurrent(UIUtils.RoundToInt(value, _roundRule));
        }
    }

    public class CurrentMaximumComparisonFloatViewDelagate : ValueViewDelegate
    {
        [SerializeField, Tooltip("First parameter - current, Second parameter - max")]
        private Game.Utils.ComparisonUtils.ComparisonRule _compareRule;

        /// <summary>
        /// Same caching as the int variant, but the comparison runs on floats without rounding.
        /// </summary>
        private float _max;
        private float _current;
        
        public override void SetMax(int max)
        {
            SetMax((float)max);
        }

        public override void SetMax(float max)
        {
            _max = max;
            gameObject.SetActive(Game.Utils.ComparisonUtils.Compare(_current, _max, _compareRule));
        }

        public override void SetCurrent(int value)
        {
            SetCurrent((float)value);
        }

        public override void SetCurrent(float value)
        {
            _current = value;
            gameObject.SetActive(Game.Utils.ComparisonUtils.Compare(_current, _max, _compareRule));
        }
    }
}
