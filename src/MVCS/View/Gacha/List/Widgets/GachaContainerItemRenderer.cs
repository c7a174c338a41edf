/*
 * Renders one gacha container using two copies of the same layout, a normal one and a selected
 * one, both filled from the same settings. On initialize the renderer joins the shared SelectGroup
 * and makes clicks on the normal layout select it. It also enters the update queue, where DoUpdate
 * counts down to the container's end time. Once that time has passed, it hides the timers, shows
 * the sold-out markers and leaves the queue. SetSelection only toggles the selected layout's
 * visibility. The nested view fills the name, background style, new marker, main reward icon,
 * bonus label and lottery-type icon.
 */
using System;
using System.Linq;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Gacha;
using BattleMechs.Client.Message.Gacha.Reward;
using BattleMechs.Client.Message.Market;
using Game.Common;
using GameUI;
using GameUI.Hangar;
using GameUI.Hangar.LotteryBanners;
using Game.Core;
using Solvovel.App.Components;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Components.Links.DataGroup;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using RSG;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Gacha.List.Widgets
{
    public class GachaContainerItemRenderer : LinkItemRenderer<GachaContainerSettings>, IUpdatable, IDisposable, ISelectable
    {
        /// <summary>
        /// Must be assigned before OnInitialize runs, because OnInitialize registers with it and
        /// routes clicks through it; LotteryListView assigns it in InitSetItem.
        /// </summary>
        public SelectGroup<GachaContainerItemRenderer> SelectGroup;
        public const string DefaultStyle = "CARDS_DEFAULT";

        GachaListItemView NormalState {
            get { return RequireLinks<GachaListItemView>("#normal"); }
        }

        GachaListItemView SelectedState {
            get { return RequireLinks<GachaListItemView>("#selected"); }
        }

        /// <summary>
        /// Set by SetData. DoUpdate reads Data.ToTime, so data must be set before the first queued
        /// update.
        /// </summary>
        public GachaContainerSettings Data { get; private set; }

        public override void SetData(GachaContainerSettings data)
        {
            Data = data;
            NormalState.SetData(data);
            SelectedState.SetData(data);
        }

        public IUpdatable next { get; set; }
        public IUpdatable prev { get; set; }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            SelectGroup.Register(this);
            NormalState.OnClick.MapListener(() => SelectGroup.Select(this)).DisposeWith(this);

            UpdateQueue.AddToUpdateQueue(this);
        }

        public void DoUpdate()
        {
            // The times are in milliseconds. For example, ToTime 125000 with the server at 65000
            // gives 60 seconds left.
            var totalSeconds = (Data.ToTime - ServerTimeUtils.currentServerTime) / 1000;
            if (totalSeconds > 0)
            {
                NormalState.TimeLabel.text = UIUtils.GetStringForSeconds(totalSeconds);
                SelectedState.TimeLabel.text = UIUtils.GetStringForSeconds(totalSeconds);
            }
            else
            {
                NormalState.TimeLabel.gameObject.TrySetActive(false);
                NormalState.SetSoldoutState(true);
                SelectedState.TimeLabel.gameObject.TrySetActive(false);
                SelectedState.SetSoldoutState(true);
                // Leaving the queue here means the sold-out switch happens once and the timer is
                // no longer rewritten.
                UpdateQueue.RemoveFromUpdateQueue(this);
            }
        }

        public void SetSelection(bool isSelected)
        {
            SelectedState.SetVisible(isSelected);
        }

        public void Dispose()
        {
            this.DisposeBy();
            // Disposal also leaves the update queue, so a disposed renderer is not updated again.
            UpdateQueue.RemoveFromUpdateQueue(this);
        }

        /// <summary>
        /// The layout used for both the normal and the selected state. All element lookups are
        /// paths under #bg.
        /// </summary>
        private class GachaListItemView : ButtonLinks, IItemRenderer<GachaContainerSettings>
        {
            public Text TimeLabel {
                get { return GetComponent<Text>("#bg#markers-group#timer"); }
            }

            public override Image Icon {
                get { return GetComponent<Image>("#bg#icon"); }
            }

            GameObject Sold {
                get { return GetGameObject("#bg#soldMarker"); }
            }

            BonusBannerWidget Bonus {
                get { return RequireLinks<BonusBannerWidget>("#bg#markers-group#bonus-marker"); }
            }

            ChangeIconById Bg {
                get { return GetComponent<ChangeIconById>("#bg"); }
            }
            
            Text NameLabel {
                get { return GetComponent<Text>("#bg#name"); }
            }

            GameObject New {
                get { return GetGameObject("#bg#newMarker"); }
            }

            GameObject Markers {
                get { return GetGameObject("#bg#markers-group"); }
            }
            
            WidgetLinks LotteryTypeWidget {
                get { return RequireLinks<WidgetLinks>("#bg#lottery-type-marker"); }
            }


            public void SetData(GachaContainerSettings data)
            {
                NameLabel.text = Game.Localization.Localization.GetText(data.Name, true);

                var style = data.GetStyle();
                var defaultStyle = data.GetDefaultStyle();

                // Applies the container's style to the background, with the default style as the
                // alternative.
                ChangeIconById.Change(style, defaultStyle, Bg.gameObject);
                
                New.TrySetActive(data.IsNew);

                // The preview icon comes from the reward flagged as the main one. With no main
                // reward, the icon is left untouched.
                var previewRewardMessage = data.Rewards.Find(rwd => rwd.IsMainReward);
                if (previewRewardMessage != null) {
                    var info = previewRewardMessage.ContentItemInfo;
                    var icon = string.Empty;
                    // Currency, equipment, mech and premium rewards take a countable icon that
                    // depends on the amount. Shards take the shards service key. Any other type
                    // passes an empty icon id.
                    switch (info.Type) {
                        case "CURRENCY":
                        case "EQUIP":
                        case "MECH":
                        case "PREMIUM":
                            icon = UIUtils.GetCountableMainIcon(info.Id, info.Value);
                            break;
                        case "SHARD":
                            icon = PlayerContext.ShardsService.GetIconKey(info.Id);
                            break;
                    }
                    ChangeIconById.Change(icon, Icon.gameObject);
                }

                // Passes the active label, or null when no label is active, to the bonus marker.
                var activeLabel = data.Label.GetActiveOrNull();

                Bonus.ActivateState(activeLabel);
                
                ChangeIconById.Change(data.GachaViewType, LotteryTypeWidget.Icon.gameObject);
            }

            public void SetSoldoutState(bool isSoldout)
            {
                // The markers group and the sold marker are shown in opposite states.
                Markers.TrySetActive(!isSoldout);
                Sold.TrySetActive(isSoldout);
            }
        }
    }
}
