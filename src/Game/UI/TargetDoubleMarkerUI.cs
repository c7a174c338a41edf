/*
 * In each LateUpdate while the player's target is visible, places every paired marker at its
 * sample marker's anchored position, offset by (X, Y) times _coefficient.
 */
using UnityEngine;

namespace Game.UI
{
    public class TargetDoubleMarkerUI : ViewportDependentObject
    {
        [System.Serializable]
        public class DoubleMarkerElement
        {
            public RectTransform SampleMarker;
            public RectTransform CurrentMarker;
            public int X;
            public int Y;

        }

        [SerializeField]
        private DoubleMarkerElement[] _doubleMarkerElement;

        /// <summary>
        /// Scale applied to each element's X and Y offsets: with 2, X = 3 and a sample at (10, 0),
        /// the marker goes to (16, 0).
        /// </summary>
        [SerializeField]
        private int _coefficient = 2;

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (!_playerTargetUIMetrics.TargetVisible)
                return;

            for (var i = 0; i < _doubleMarkerElement.Length; i++)
            {
                _doubleMarkerElement[i].CurrentMarker.anchoredPosition = new Vector2(_doubleMarkerElement[i].SampleMarker.anchoredPosition.x + _coefficient * _doubleMarkerElement[i].X,
                    _doubleMarkerElement[i].SampleMarker.anchoredPosition.y + _coefficient * _doubleMarkerElement[i].Y);
            }
        }
    }
}
