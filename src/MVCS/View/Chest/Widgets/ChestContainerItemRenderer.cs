/*
 * Renders one chest reward entry of a list in one of three layouts chosen by its status string.
 * These are opened; current, with counter, timer and open button; or locked, with league
 * requirement and open duration. SetData stores the wrapper and refreshes the icon, the reward
 * contents, the arrow and then the layout. Button clicks re-dispatch the stored wrapper through
 * three signals, leaving the action to listeners. SetLeagueColorCollection must be called before
 * SetData, because each layout reads colors from the stored collection.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message.Chest;
using BattleMechs.Client.Message.Gacha.Reward;
using DG.Tweening;
using Game.Core;
using Game.Localization;
using GameUI;
using MVCS.Services.Chests;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Components.Links.DataGroup;
using Solvovel.App.Utils;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MVCS.View.Chest.Widgets
{
    public class ChestContainerItemRenderer : LinkItemRenderer<ChestRewardMessageWrapper>, IDisposable
    {
        [HideInInspector]
        public readonly Signal<ChestRewardMessageWrapper> OnOpenRegularChests = new Signal<ChestRewardMessageWrapper>();
        [HideInInspector]
        public readonly Signal<ChestRewardMessageWrapper> OnOpenRewardDetails = new Signal<ChestRewardMessageWrapper>();
        [HideInInspector]
        public readonly Signal<ChestRewardMessageWrapper> OnShowVideoAd = new Signal<ChestRewardMessageWrapper>();

        private const string ChestNamingLocKey = "regular_chests/chest_naming";
        private const string ChestRestrictedLocKey = "regular_chests/restricted";

        private LeagueIconCollection _colors;

        private ChestRewardMessageWrapper Data { get; set; }

        private GameObject LockPanel { get { return GetGameObject("#lockPanel"); } }
        private GameObject ClosedChestsTimer { get { return GetGameObject("#closedChestsTimer"); } }
        private Text ClosedChestsTimerValue { get { return GetComponent<Text>("#closedChestsTimer#value"); } }
        private GameObject InfoPanel { get { return GetGameObject("#infoPanel"); } }
        private GameObject OpenedChestStatus { get { return GetGameObject("#openedChestStatus"); } }
        private Text OpenedChestLabel { get { return GetComponent<Text>("#openedChestStatus#label"); } }
        private Text ExcludeCounterLabel { get { return GetComponent<Text>("#infoPanel#excludeCounter#label"); } }
        private Text ChestCounterCount { get { return GetComponent<Text>("#infoPanel#excludeCounter#value"); } }
        private Text ChestCounterCapacity { get { return GetComponent<Text>("#infoPanel#excludeCounter#total"); } }
        private Transform ProgressContainer { get { return GetComponent<Transform>("#infoPanel#progress"); } }
        private TimerWidget ChestTimer { get { return GetComponent<TimerWidget>("#infoPanel#progress#chestTimer"); } }
        private Slider ChestTimerProgress { get { return GetComponent<Slider>("#infoPanel#progress#chestProgressSlider"); } }
        private RewardsDataGroup RewardsDataGroup { get { return RequireLinks<RewardsDataGroup>("#chestRewardDataGroup"); } }
        private GameObject Arrow { get { return GetGameObject("#arrow"); } }
        private LeagueIcon Chestcon { get { return GetComponent<LeagueIcon>("#chestIcon"); } }
        private LeagueDescriptionWidget BlockingLeagueInfo { get { return GetComponent<LeagueDescriptionWidget>("#lockPanel#blockingLeagueWidget"); } }
        private Text BlockingMessage { get { return GetComponent<Text>("#lockPanel#description"); } }

        private ButtonLinks OpenRegularChestButtonLinks { get { return RequireLinks<ButtonLinks>("#infoPanel#openRegularChestsButton"); } }
        private ButtonLinks HelpButton { get { return RequireLinks<ButtonLinks>("#helpButton"); } }
        private VideoAddButtonLinks VideoAdButton { get { return RequireLinks<VideoAddButtonLinks>("#infoPanel#videoAdButton"); } }

        protected override void OnInitialize()
        {
            // Each reward item renderer the data group sets up is disposed together with this
            // renderer.
            RewardsDataGroup.SetupItem(SetupRewardItem);
            // Listener mappings are released when this renderer is disposed.
            OpenRegularChestButtonLinks.OnClick.MapListener(OpenChest).DisposeWith(this);
            HelpButton.OnClick.MapListener(OpenRewardDetails).DisposeWith(this);
            VideoAdButton.OnClick.MapListener(ShowVideoAd).DisposeWith(this);
        }

        private void SetupRewardItem(RewardsItemRenderer rewardsItemRenderer)
        {
            rewardsItemRenderer.DisposeWith(this);
        }


        /// <summary>
        /// Each click handler passes the wrapper from the most recent SetData.
        /// </summary>
        private void OpenChest()
        {
            OnOpenRegularChests.Dispatch(Data);
        }

        private void OpenRewardDetails()
        {
            OnOpenRewardDetails.Dispatch(Data);
        }

        private void ShowVideoAd()
        {
            OnShowVideoAd.Dispatch(Data);
        }

        public void SetLeagueColorCollection(LeagueIconCollection colors)
        {
            _colors = colors;
        }

        public override void SetData(ChestRewardMessageWrapper data)
        {
            Data = data;
            UpdateState();
        }

        private void UpdateState()
        {
            UpdateChestIcon();
            UpdateReward();
            UpdateArrow();

            var reward = Data.Reward;
            // Blocked and unrecognized statuses both show the locked layout.
            switch (reward.Status)
            {
                case "OPENED":
                    SetOpenedState();
                    break;
                case "BLOCKED":
                    SetClosedStatus();
                    break;
                case "CURRENT":
                    SetCurrentState();
                    break;
                default:
                    SetClosedStatus();
                    break;
            }
        }

        private void SetCurrentState()
        {
            LockPanel.TrySetActive(false);
            ClosedChestsTimer.TrySetActive(false);
            InfoPanel.TrySetActive(true);
            OpenedChestStatus.TrySetActive(false);

            var currentReward = Data.Reward;

            // The naming text gets an empty string as its format argument and is tinted with the
            // chest's league color.
            ExcludeCounterLabel.TrySetText(Localization.GetFormattedText(ChestNamingLocKey, false, string.Empty));
            var color = _colors.GetColor(currentReward.LeagueType);

            ExcludeCounterLabel.color = color;
            var count = Data.CurrentChestInfoLite.CurrentCount;
            ChestCounterCount.TrySetText(count.ToString());
            ChestCounterCapacity.TrySetText(string.Format("/{0}", Data.CurrentChestInfoLite.Capacity));

            // The open button shows when at least one chest is available; otherwise the video ad
            // button takes its place.
            OpenRegularChestButtonLinks.Button.TrySetActive(count > 0);
            VideoAdButton.VideoAd.SetActive(count <= 0);


            // A full counter hides the progress and timer. Example: count 3 of capacity 3 hides
            // them, while 2 of 3 shows the time to the next chest.
            var chestProgress = count >= Data.CurrentChestInfoLite.Capacity;

            ProgressContainer.TrySetActive(!chestProgress);
            ChestTimerProgress.TrySetActive(!chestProgress);
            ChestTimer.TrySetActive(!chestProgress);

            if (!chestProgress)
            {
                SetDeltaTime(Data.TimeProvider.NextChestDelta);
            }
        }

        private void SetOpenedState()
        {
            LockPanel.TrySetActive(false);
            ClosedChestsTimer.TrySetActive(false);
            InfoPanel.TrySetActive(false);
            OpenedChestStatus.TrySetActive(true);

            OpenedChestLabel.TrySetText(Localization.GetFormattedText(ChestNamingLocKey, false, string.Empty));
            var reward = Data.Reward;
            OpenedChestLabel.TrySetColor(_colors.GetColor(reward.LeagueType));
        }

        private void SetClosedStatus()
        {
            LockPanel.TrySetActive(true);
            ClosedChestsTimer.TrySetActive(true);
            InfoPanel.TrySetActive(false);
            OpenedChestStatus.TrySetActive(false);

            var reward = Data.Reward;
            var leagueColor = _colors.GetColor(reward.LeagueType);
            // The same league division is passed for both division arguments.
            BlockingLeagueInfo.SetLeague(reward.LeagueType, reward.LeagueDivision, reward.LeagueDivision, leagueColor);
            BlockingMessage.TrySetText(Localization.GetText(ChestRestrictedLocKey));
            BlockingMessage.TrySetColor(leagueColor);

            // Locked chests show their full open duration as fixed text, not as a running
            // countdown.
            var rewardDurationInSeconds = RewardDurationInSeconds();
            var durationStringLocalized = UIUtils.GetPromoStringForSeconds(rewardDurationInSeconds);
            ClosedChestsTimerValue.TrySetText(durationStringLocalized);
        }

        private float RewardDurationInSeconds()
        {
            // OpenDuration is read as milliseconds and rounded up to whole seconds, so 90500 gives
            // 91; zero or negative gives 0.
            var rewardDurationInSeconds = Data.CurrentChestInfoLite.OpenDuration > 0 ?
                Mathf.Ceil(Data.CurrentChestInfoLite.OpenDuration / 1000f) : 0;
            return rewardDurationInSeconds;
        }

        private void UpdateReward()
        {
            List<ContentItemInfo> rewardItems = new List<ContentItemInfo>();

            int shardsCount = 0;
            ContentItemInfo lastShardsItem = null;
            // Shard items are counted apart from the rest, and only the last one is kept.
            foreach (var rewardItem in Data.Reward.Contents)
            {
                if (rewardItem.Type == "SHARD")
                {
                    shardsCount++;
                    lastShardsItem = rewardItem;
                }
                else
                {
                    rewardItems.Add(rewardItem);
                }
            }

            // A single shard is listed as it is; two or more become one aggregated entry labelled
            // with the reward's shards text. Example: three shards and one other item give two
            // entries.
            if (shardsCount > 0)
            {
                if (shardsCount == 1)
                {
                    rewardItems.Add(lastShardsItem);
                }
                else
                {
                    rewardItems.Add(new AggregatedShardsInfo
                    {
                        Id = "AggregatedShards",
                        Type = "SHARD",
                        ValueUiFriendly = Data.Reward.ShardsLabelUI,
                    });
                }
            }

            // Sorting happens after aggregation, so the aggregated shard entry is placed like any
            // other item.
            ChestRewardSortingHelper.SortReward(rewardItems);

            RewardsDataGroup.SetData(rewardItems);
        }


        private void UpdateChestIcon()
        {
            Chestcon.SetDivision(Data.Reward.LeagueType, Data.Reward.LeagueDivision);
        }

        private void UpdateArrow()
        {
            Arrow.TrySetActive(Data.ShowArrow);
        }

        #region updating timer

        /// <summary>
        /// Can be called again from outside to refresh the countdown and its slider.
        /// </summary>
        public void SetDeltaTime(float chestDeltaTime)
        {
            ChestTimer.SetServerEndTime(chestDeltaTime);
            UpdateProgressToNextChest(chestDeltaTime);
        }

        private void UpdateProgressToNextChest(float delta)
        {
            // Negative deltas count as zero, which fills the bar. Example: a duration of 3600 s
            // with 900 s left gives 1 - 900/3600 = 0.75.
            var timeDelta = delta > 0 ? delta : 0;
            var rewardDurationInSeconds = RewardDurationInSeconds();
            var value = 1 - timeDelta / rewardDurationInSeconds;
            ChestTimerProgress.value = value;
        }

        #endregion

        public void Dispose()
        {
            this.DisposeBy();
        }
    }
}
