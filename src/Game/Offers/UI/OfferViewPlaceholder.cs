/*
 * Decides how much of an offer card lies inside a given rectangle and shows or hides its OfferView
 * to match. UpdateVisibilityState counts the RectTransform's world corners inside the rectangle,
 * shows the view for full or partial visibility and hides it at zero. It calls back only when the
 * state changes. Awake hides the view so it starts hidden.
 */
using System;
using Scripts.Utils;
using UnityEngine;

namespace Game.Offers.UI
{
    public class OfferViewPlaceholder : MonoBehaviour
    {
        [SerializeField]
        private OfferView _offerView;
        [SerializeField]
        private RectTransform _rectTransform;

        private ViewVisibilityState _visibilityState;
        /// <summary>
        /// Buffer for the four world corners, refilled by each visibility check.
        /// </summary>
        private readonly Vector3[] _points = new Vector3[4];

        public OfferView OfferView { get { return _offerView; } }
        public ViewVisibilityState VisibilityState { get { return _visibilityState; } }

        public void UpdateVisibilityState(Rect rectangle, Action<OfferViewPlaceholder> onVisibilityStateChanged)
        {
            var state = CheckVisibility(rectangle);

            if (_visibilityState != state)
            {
                _visibilityState = state;
                if (_visibilityState == ViewVisibilityState.Invisible)
                {
                    _offerView.Hide();
                }
                else
                {
                    _offerView.Show();
                }

                // The callback fires only on a change of state, after the view has been shown or
                // hidden.
                onVisibilityStateChanged.SafeInvoke(this);
            }
        }

        private void Awake()
        {
            _offerView.Hide();
        }

        private ViewVisibilityState CheckVisibility(Rect rectangle)
        {
            var visibleCornersCount = 0;

            _rectTransform.GetWorldCorners(_points);
            for (var index = 0; index < _points.Length; index++)
            {
                if (rectangle.Contains(_points[index]))
                {
                    visibleCornersCount++;
                }
            }

            // Four corners inside means Visible, none means Invisible, and one to three means
            // VisiblePartially.
            switch (visibleCornersCount)
            {
                case 4: return ViewVisibilityState.Visible;
                case 0: return ViewVisibilityState.Invisible;
                default: return ViewVisibilityState.VisiblePartially;
            }
        }

        public Vector3[] GetWorldCorners()
        {
            // Returns the buffer itself, holding the corners from the last check; its contents
            // change on the next check.
            return _points;
        }
    }
}
