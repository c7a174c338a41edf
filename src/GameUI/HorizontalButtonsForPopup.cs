/*
 * Button row for popups that lays buttons out horizontally with alignment, spacing and padding set
 * through a lazily found HorizontalLayoutGroup. SetButtonsBySides sizes the spacing so that the
 * buttons fill the parent's inner width.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class HorizontalButtonsForPopup : BaseButtonsForPopup
    {
        public void SetAlignment(TextAnchor alignment)
        {
            LayoutGroup.childAlignment = alignment;
        }

        public override void SetSpacing(float newSpacing)
        {
            Spacing = newSpacing;
        }

        private const float _defaultSpacing = 62.0f;
        public float Spacing
        {
            set { LayoutGroup.spacing = value; }
        }

        public RectOffset Padding
        {
            get { return LayoutGroup.padding; }
            set { LayoutGroup.padding = value; }
        }

        private HorizontalLayoutGroup _layoutGroup;

        /// <summary>
        /// Looks up the layout group on every access; when none exists it adds one and applies
        /// centered alignment and the default spacing of 62.
        /// </summary>
        private HorizontalLayoutGroup LayoutGroup
        {
            get
            {
                if (GetComponent<HorizontalLayoutGroup>() == null)
                {
                    _layoutGroup = gameObject.AddComponent<HorizontalLayoutGroup>();
                    // These calls re-enter this getter, which now finds the added component, so
                    // defaults are applied only when the group is created.
                    this.SetAlignment(TextAnchor.MiddleCenter);
                    this.Spacing = _defaultSpacing;
                }
                else
                {
                    _layoutGroup = GetComponent<HorizontalLayoutGroup>();
                }
                return _layoutGroup;
            }                
        }

        /// <summary>
        /// Needs a parent with a VerticalLayoutGroup and a LayoutElement on each child.
        /// </summary>
        public void SetButtonsBySides()
        {
            this.SetAlignment(TextAnchor.MiddleCenter);
            var thisRectTransform = GetComponent<RectTransform>();
            var verticalLayoutGroup = transform.parent.GetComponent<VerticalLayoutGroup>();
            float parentWidth =
                transform.parent.GetComponent<RectTransform>().rect.width -
                verticalLayoutGroup.padding.left - verticalLayoutGroup.padding.right;
            // Spacing is the inner width left after the children's minimum widths; e.g. width 600
            // with padding 20 on each side and two 200-wide buttons gives 160, pushing them to the
            // edges.
            float resultSpacing = parentWidth;
            for (int i = 0; i < thisRectTransform.childCount; i++)
            {
                resultSpacing -= thisRectTransform.GetChild(i).GetComponent<LayoutElement>().minWidth;
            }
            // A negative result is clamped to zero.
            Spacing = resultSpacing > 0 ? resultSpacing : 0;
        }
    }
}
