/*
 * On Start, stretches the assigned RectTransform to fill its parent: anchors span 0 to 1, with no
 * offset and no size difference.
 */
namespace GameUI
{
    using UnityEngine;
    
    public class NestedCanvasFix : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _rectTransform;

        private void Start()
        {
            _rectTransform.anchorMin = Vector2.zero;
            _rectTransform.anchorMax = Vector2.one;
            _rectTransform.anchoredPosition = Vector2.zero;
            _rectTransform.sizeDelta = Vector2.zero;
        }
    }
}
