/*
 * Lays out news slots so that each one is sized to the viewport, giving one slide per page. When
 * the view's dimensions change it resizes every slot, rebuilds the content layout at once and
 * refocuses the selected slide so it stays aligned. Focus animations always take the configured
 * FocusTime, however far apart the slides are.
 */
using GameUI;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Inbox.UI
{
    [RequireComponent(typeof(NewsListViewConfig))]
    public class NewsListView : ListView<NewsSlot, News>
    {
        protected NewsListViewConfig Config => (NewsListViewConfig) base.Config;

        #region Private Methods

        private void UpdateItemPreferredSize(NewsSlot item)
        {
            item.SetPreferredSize(viewport.rect.size.x, viewport.rect.size.y);
        }

        #endregion

        #region Overrides

        protected override void AttachItem(NewsSlot item)
        {
            UpdateItemPreferredSize(item);
        }

        protected override float ComputeFocusTime(Vector2 from, Vector2 to)
        {
            return Config.FocusTime;
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();

            Items.ForEach(UpdateItemPreferredSize);
            // The layout is rebuilt before refocusing so the focus uses positions for the new slot
            // sizes.
            LayoutRebuilder.ForceRebuildLayoutImmediate(content);

            if (SelectedItemIndex != -1)
                FocusOn(SelectedItemIndex, false);
        }

        #endregion
    }
}
