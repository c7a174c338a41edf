/*
 * Keeps a LayoutElement's minimum width equal to this object's current RectTransform width. It
 * updates on every dimension change, in edit mode as well, so layout groups cannot shrink the
 * element below its present size.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.Offers.UI
{
    [ExecuteInEditMode]
    [RequireComponent(typeof (RectTransform))]
    public class MinimalWidthTracker : UIBehaviour
    {
        [SerializeField] 
        private LayoutElement _layoutElement;

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            UpdateMinimalWidth();
        }

        private void UpdateMinimalWidth()
        {
            // Without an assigned LayoutElement the tracker does nothing.
            if (_layoutElement != null)
            {
                _layoutElement.minWidth = GetComponent<RectTransform>().rect.width;
            }
        }
    }
}
