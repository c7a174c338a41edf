/*
 * Fills one reward row from a ContentItemInfo. Shard rewards show the shards icon with a
 * shard-specific image. Every other reward shows the generic reward icon. In both cases the #value
 * text gets a formatted amount. For shards, that amount can come ready-made from aggregated shard
 * info or be built as a min-max range.
 */
using System;
using BattleMechs.Client.Message.Gacha.Reward;
using Game.Core;
using GameUI.Hangar.LotteryBanners;
using MVCS.Controller;
using MVCS.Services.Happenings.Containers;
using Solvovel.App.Components;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Components.Links.DataGroup;
using Solvovel.App.MVCS.Mediation;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.Chest.Widgets
{
    public class RewardsItemRenderer : LinkItemRenderer<ContentItemInfo>, IDisposable
    {
        private Text RewardValue{get{return GetComponent<Text>("#value");}}
        
        private GameObject RewardIcon {
            get {
                return GetGameObject("#rewardIcon");
            }
        }

        private GameObject ShardsIcon {
            get {
                return GetGameObject("#shardsIcon");
            }
        }

        private GameObject ShardsIconItem {
            get {
                return GetGameObject("#shardsIcon#shardsItemIcon");
            }
        }

        public override void SetData(ContentItemInfo data)
        {
            // Shard rewards use the shards icon only when the prefab has one. Otherwise they fall
            // through to the generic branch, which sets the icon from the raw id.
            if (data.Type == "SHARD" && ShardsIcon != null) {
                RewardIcon.TrySetActive(false);
                ShardsIcon.TrySetActive(true);
                var key = PlayerContext.ShardsService.GetIconKey(data.Id);
      
                // Falls back to the raw reward id when the shards service returns no icon key for
                // it.
                var shardinfo = key.IsNullOrEmpty() ? data.Id : key;
          
                ChangeIconById.ChangeOrDisable(shardinfo, ShardsIconItem);
            } else {
                RewardIcon.TrySetActive(true);
                ShardsIcon.TrySetActive(false);
                ChangeIconById.ChangeOrDisable(data.Id, RewardIcon);
            }
            var value = FormatValue(data.Value);
            // For shards, aggregated info supplies its own string; otherwise a MinValue produces a
            // range, so MinValue 5 and Value 20 become the formatted 5, a dash, then the formatted
            // 20. Non-shard rewards show only the formatted Value.
            var text = data.Type == "SHARD"
                ? data is MVCS.Services.Chests.AggregatedShardsInfo aggregated
                    ? aggregated.ValueUiFriendly
                    : data.MinValue.HasValue
                        ? string.Format("{0}-{1}", FormatValue(data.MinValue.Value), value)
                        : string.Format("{0}", value)
                : value;

            RewardValue.TrySetText(text);
        }

        private string FormatValue(long value)
        {
            // Amounts below 1,000,000 use the money format. Amounts of 1,000,000 and above use the
            // big-value format, rounded up with the Ceiling rule.
            return value < 1000000
                ? UIUtils.GetFormattedStringForMoney(value)
                : UIUtils.GetStringForBigValues(value, UIUtils.RoundRule.Ceiling);
        }
        
        
        public void Dispose() {
            this.DisposeBy();
        }
    }
}
