/*
 * Reapplies inspector-set anchors, pivot and position to this RectTransform and sizes it from a
 * given size.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Game.Offers.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class RectTransformDimensionsSetter : UIBehaviour
    {
        [SerializeField] private Vector2 _anchorMin;
        [SerializeField] private Vector2 _anchorMax;

        [SerializeField] private Vector2 _pivot;
        [SerializeField] private Vector2 _anchoredPosition;

        public void Resize(Vector2 size)
        {
            var rectTransform = GetComponent<RectTransform>();
            rectTransform.anchorMin = _anchorMin;
            rectTransform.anchorMax = _anchorMax;
            rectTransform.pivot = _pivot;
            rectTransform.anchoredPosition = _anchoredPosition;
            // Per axis, sizeDelta is (1 - anchor span) times size: an axis stretched from 0 to 1
            // gets 0 and fills its parent, while a fixed axis gets the full size. For example,
            // anchors (0,0)-(1,0) with size (300,80) give (0,80).
            rectTransform.sizeDelta = SimdMul(Vector2.one - (_anchorMax - _anchorMin), size);
        }

        /// <summary>
        /// Component-wise product.
        /// </summary>
        private static Vector2 SimdMul(Vector2 v1, Vector2 v2)
        {
            return new Vector2(v1.x*v2.x, v1.y*v2.y);
        }
    }
}
