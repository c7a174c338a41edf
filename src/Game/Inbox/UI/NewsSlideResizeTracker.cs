/*
 * Exposes Unity's rect-dimensions-change callback as an onResize action, which NewsSlide uses to
 * refit its background.
 */
using UnityEngine.EventSystems;

namespace Game.Inbox.UI
{
    public class NewsSlideResizeTracker : UIBehaviour
    {
        public System.Action onResize { get; set; }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();

            if (onResize != null)
            {
                onResize.Invoke();
            }
        }
    }
}
