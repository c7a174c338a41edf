/*
 * Shows an icon, value and label. SetData swaps the icon by id only when an Icon link exists, and
 * it sets both texts through TrySetText.
 */
using Solvovel.App.Components;
using Solvovel.App.Components.Links.Common;
using UnityEngine;

namespace MVCS.View.Gacha.Lottery.Widgets {
    public class WidgetLinksData {
        public string Icon;
        public string Value;
        public string Label;
    }

    public class ItemViewRenderer : WidgetLinks, IItemRenderer<WidgetLinksData> {

        public void SetData(WidgetLinksData data) {
            if(Icon != null) {
                ChangeIconById.Change(data.Icon, Icon.gameObject);    
            }
            Value.TrySetText(data.Value);
            Label.TrySetText(data.Label);
        }
    }
}
