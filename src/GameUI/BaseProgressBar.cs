/*
 * Draws a progress bar by scaling two images along x: the mask by the normalized progress and the
 * fill by its reciprocal. Every setter of maxValue, minValue or progressValue redraws at once, so
 * fillImage and maskImage must be assigned before any of them is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Scripts.Utils;

namespace GameUI
{
    public class BaseProgressBar : MonoBehaviour
    {
        public Image fillImage;
        public Image maskImage;

        /// <summary>
        /// The backing fields start at 0, so until a range is set the zero-range rule below treats
        /// the range as 1.
        /// </summary>
        private float _maxValue;
        private float _minValue;
        private float _progressValue;

        private RectTransform _fillImageTransform;
        private RectTransform _maskImageTransform;

        public float maxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                DrawNewValues();
            }
        }
        public float minValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                DrawNewValues();
            }
        }
        public float progressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                DrawNewValues();
            }
        }

        void Start()
        {
            _fillImageTransform = fillImage.rectTransform;
            _maskImageTransform = maskImage.rectTransform;
        }

        public void SetColor(Color color)
        {
            fillImage.color = color;
        }

        void DrawNewValues()
        {
            float minPercent = 0.01f;

            float diff = _maxValue - _minValue;

            // A zero range is treated as a range of 1 to avoid dividing by zero; with min = max =
            // 5 and progress 5 the result is 0.
            if (diff == 0)
                diff = 1;

            // Example: min 0, max 10 and progress 5 give 0.5, so the mask is scaled to 0.5 and the
            // fill to 2.
            float progress = (_progressValue - _minValue) / diff;

            float srcValue = progress;

            float dstValue = 1f;

            // Below 0.01 the reciprocal is capped at 100 while the mask still uses the raw value.
            // For example, progress 0.005 gives a mask of 0.005 and a fill of 100, and a progress
            // of 0 gets no infinite scale.
            if(srcValue < minPercent)
            {
                dstValue = 1f / minPercent;
            }
            else
            {
                dstValue =  1f / srcValue;
            }

            // Setters may run before Start, so the transforms are cached here as well.
            if (_maskImageTransform == null)
                _maskImageTransform = maskImage.rectTransform;
            if (_fillImageTransform == null)
                _fillImageTransform = fillImage.rectTransform;
            _maskImageTransform.localScale = new Vector3(srcValue, 1, 1);
            _fillImageTransform.localScale = new Vector3(dstValue, 1, 1);
        }

    }
}
