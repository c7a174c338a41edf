/*
 * Lays out EquipmentView items in a scrolling list with distance-based fade and scale. After each
 * scroll, resize or item change, UpdateItems measures each item's distance from this view's
 * RectTransform in content space. It clamps that distance to a configured maximum and turns the
 * ratio into the item's Fade and Scale. A click focuses an item, and a double click on the
 * selected one invokes onSelectedItemDoubleClick; both are ignored while scrolling.
 */
using System;
using UnityEngine;

namespace GameUI
{
    [RequireComponent(typeof(EquipmentsListViewConfig))]
    public class EquipmentsListView : ListView<EquipmentView, EquipmentFullInfo>
    {
        public Action onSelectedItemDoubleClick { get; set; }

        /// <summary>
        /// Casts the base config to the subclass; RequireComponent keeps that component on the same
        /// object.
        /// </summary>
        protected new EquipmentsListViewConfig Config
        {
            get { return (EquipmentsListViewConfig)base.Config; }
        }

        private void UpdateItems()
        {
            Items.ForEach(item => { UpdateItem(item); });
        }

        private void UpdateItem(EquipmentView item)
        {
            // Calc distance
            var localDist = content.InverseTransformVector(GetWorldSpaceDistance(
                GetComponent<RectTransform>(),
                item.GetComponent<RectTransform>())).magnitude;

            // Clamp distance in range
            var maxDist = Config.MaxFadeDistance;
            if (localDist > maxDist) localDist = maxDist;

            // Calc relative distance
            var relDist = localDist / maxDist;

            // Set fade
            item.Fade = Mathf.Clamp(relDist, Config.MinFade, Config.MaxFade);

            // Calc scale
            var scaleKoef = (Config.Scale - 1f);
            // Scale goes linearly from 1 at distance 0 to Config.Scale at the maximum. With Scale
            // 0.6 and relDist 0.25 the result is -0.4 * 0.25 + 1 = 0.9.
            item.Scale = scaleKoef * relDist + 1f;
        }

        protected override float ComputeFocusTime(Vector2 from, Vector2 to)
        {
            // Focus time is distance over speed: 300 units at speed 600 take 0.5.
            return (to - from).magnitude / Config.FocusSpeed;
        }

        public override void OnScroll(Vector2 value)
        {
            base.OnScroll(value);
            UpdateItems();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            UpdateItems();
        }

        protected override void OnItemsChanged()
        {
            base.OnItemsChanged();
            UpdateItems();

            var items = Items;
            for (var i = 0; i < items.Count; i++)
            {
                var item = items[i];
                // The first item is Head and the last is Tail; a single item is both.
                item.Head = i == 0;
                item.Tail = i == items.Count - 1;
            }
        }


        protected override void OnItemClick(IListItemView<EquipmentFullInfo> item)
        {
            if (Scrolling)
                return;

            var itemIndex = Items.FindIndex(i => i == (EquipmentView)item);
            FocusOn(itemIndex, true);
        }

        protected override void OnItemDoubleClick(IListItemView<EquipmentFullInfo> item)
        {
            if (Scrolling)
                return;

            var itemIndex = Items.FindIndex(i => i == (EquipmentView)item);

            // A double click on an unselected item only focuses it; the callback fires only for
            // the already selected item.
            if (SelectedItemIndex != itemIndex)
            {
                FocusOn(itemIndex, true);

            }
            else if (onSelectedItemDoubleClick != null)
            {
                onSelectedItemDoubleClick();
            }
        }
    }
}
