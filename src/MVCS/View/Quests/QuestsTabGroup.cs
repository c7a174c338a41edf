/*
 * Renders the quest tabs as a data group of TabRenderer rows. Each row keeps the last QuestTabInfo
 * it was given. On click it dispatches the tab id through OnSelected, unless that tab is already
 * selected. Its badge, selection marker and no-clan hint are all derived from the same data in
 * SetData. The click subscription is tied to the row and released by Dispose.
 */
using System;
using Game.Localization;
using Solvovel.App.Components;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.DataGroup;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Solvovel.App.Components.Links.Common;
using strange.extensions.signal.impl;
using UnityEngine.UI;
using UnityEngine;

namespace MVCS.View.Quests
{
    public class QuestsTabGroup : DataGroup<QuestTabInfo, QuestsTabGroup.TabRenderer>
    {
        public class TabRenderer : TextLinks, IItemRenderer<QuestTabInfo>, IDisposable
        {
            /// <summary>
            /// Set by SetData and read by the click handler, so the click result depends on the
            /// latest data given.
            /// </summary>
            private QuestTabInfo _data;

            public readonly Signal<string> OnSelected = new Signal<string>();

            private TextLinks Badge
            {
                get { return RequireLinks<TextLinks>("#modified-widget"); }
            }

            private GameObject NoClanWidget
            {
                get { return GetGameObject("#no-clan-widget"); }
            }

            private GameObject Selected
            {
                get { return GetGameObject("#enabled"); }
            }

            private Button Button
            {
                get { return GetComponent<Button>(LinkNode.RootKey); }
            }

            protected override void OnInitialize()
            {
                base.OnInitialize();
                // The click listener is registered once at initialization and disposed together
                // with this row.
                Button.onClick.MapListener(SelectTabHandler).DisposeWith(this);
            }

            private void SelectTabHandler()
            {
                // Clicking the tab that is already selected does nothing, so listeners only hear
                // real tab changes.
                if (!_data.IsSelected)
                    OnSelected.Dispatch(_data.TabId);
            }

            public void SetData(QuestTabInfo data)
            {
                _data = data;

                // The badge appears only on unselected tabs with a positive count: a count of 3 on
                // an unselected tab shows "3", and on the selected tab it stays hidden.
                Badge.TrySetVisible(!data.IsSelected && data.ModifiedCount > 0);
                Badge.Value.TrySetText(data.ModifiedCount.ToString());
                Label.TrySetText(Localization.GetText(data.LocalizationKey, true));
                Selected.TrySetActive(data.IsSelected);
                // The no-clan hint shows only on the unselected "CLAN" tab for a player outside
                // any clan.
                var showNoClanWidget = data.TabId == "CLAN" && !data.IsClanMember && !data.IsSelected;
                NoClanWidget.TrySetActive(showNoClanWidget);
            }

            public void Dispose()
            {
                this.DisposeBy();
            }
        }
    }
}
