/*
 * Renders one battle chest in a list. It shows the label, icon, required honor, progress bar, an
 * optional reward preview, and one of three states: opened, next or blocked. SetData stores the
 * wrapper and calls UpdateState, and the progress bar's honor-reached event also reruns
 * UpdateState after raising OnStateNewHonorReachedSignal. SetLeagueColorCollection must come
 * before data is shown, because the label and the blocked state read colours from it. The help
 * button raises OnOpenRewardDetails with the current data, and Dispose releases everything tied to
 * this renderer with DisposeWith.
 */
namespace MVCS.View.Chest.Widgets {
    using System;
    using System.Collections.Generic;
    using GameUI;
    using Battle;
    using Solvovel.App.Components.Links;
    using Solvovel.App.Components.Links.Common;
    using Solvovel.App.Components.Links.DataGroup;
    using Game.Localization;
    using Solvovel.App.Utils.DisposableManagement;
    using Solvovel.App.Utils.Extensions;
    using BattleMechs.Client.Message.Chest;
    using strange.extensions.signal.impl;
    using UnityEngine;
    using UnityEngine.UI;
    using BattleMechs.Client.Message.Gacha.Reward;
    using MVCS.Services.Chests;

    public class BattleChestContainerItemRenderer : LinkItemRenderer<BattleChestInfoMessageWrapper>, IDisposable {
        /// <summary>
        /// A format key that receives the localized league name in SetChestLabel.
        /// </summary>
        private readonly string _chestNamingLocKey = "battle_chests/chest_naming";
        private readonly string _chestRestrictedLocKey = "regular_chests/restricted";

        /// <summary>
        /// Null until SetLeagueColorCollection is called; SetChestLabel and SetClosedStatus read
        /// colours from it.
        /// </summary>
        private LeagueIconCollection _colors;

        [HideInInspector]
        public readonly Signal<BattleChestInfoMessageWrapper> OnOpenRewardDetails = new Signal<BattleChestInfoMessageWrapper>();

        [HideInInspector]
        public readonly Signal OnStateNewHonorReachedSignal = new Signal();

        //------
        private BattleChestInfoMessageWrapper Data { get; set; }

        //------
        private Text ChestLabel {
            get {
                return GetComponent<Text>("#label");
            }
        }

        //------
        private Text BlockingMessage {
            get {
                // A nested key that finds the description text inside the lock panel.
                return GetComponent<Text>("#lockPanel#description");
            }
        }

        //------
        private Text RequiredHonor {
            get {
                return GetComponent<Text>("#requiredHonor");
            }
        }

        //------
        private GameObject LockPanel {
            get {
                return GetGameObject("#lockPanel");
            }
        }

        //------
        private GameObject OpenedChestStatus {
            get {
                return GetGameObject("#openedChestStatus");
            }
        }

        //------
        private GameObject RewardPanel {
            get {
                return GetGameObject("#rewardPanel");
            }
        }

        //------
        private BattleChestProgressBarWidget ProgressBarWidget {
            get {
                return GetComponent<BattleChestProgressBarWidget>("#infoPanel#battleChestProgressBarWidget");
            }
        }

        //------
        private RewardsDataGroup RewardsDataGroup {
            get {
                return RequireLinks<RewardsDataGroup>("#rewardPanel#chestRewardDataGroup");
            }
        }

        //------
        private ButtonLinks HelpButton {
            get {
                return RequireLinks<ButtonLinks>("#helpButton");
            }
        }

        //------
        private LeagueIcon Chestcon {
            get {
                return GetComponent<LeagueIcon>("#chestIcon");
            }
        }

        //------
        private LeagueDescriptionWidget BlockingLeagueInfo {
            get {
                return GetComponent<LeagueDescriptionWidget>("#lockPanel#blockingLeagueWidget");
            }
        }

        protected override void OnInitialize() {
            // Each reward item is only tied to this renderer's disposal; it needs no other setup.
            RewardsDataGroup.SetupItem(SetupRewardItem);
            HelpButton.OnClick.MapListener(OpenRewardDetails).DisposeWith(this);
            // Lets the item refresh itself mid-animation when the bar passes an honor value,
            // without new data from outside.
            ProgressBarWidget.OnStateNewHonorReached.MapListener<HonorAddition>(OnStateNewHonorReached).DisposeWith(this);
        }

        public void SetLeagueColorCollection(LeagueIconCollection colors) {
            _colors = colors;
        }

        private void OnStateNewHonorReached(HonorAddition data) {
            OnStateNewHonorReachedSignal.Dispatch();
            // Rerunning the state check lets a chest that has just been reached switch from the
            // next state to the opened state.
            UpdateState();
        }

        //------
        private void SetupRewardItem(RewardsItemRenderer rewardsItemRenderer) {
            rewardsItemRenderer.DisposeWith(this);
        }

        //------
        private void OpenRewardDetails() {
            OnOpenRewardDetails.Dispatch(Data);
        }

        //------
        public override void SetData(BattleChestInfoMessageWrapper data) {
            Data = data;
            UpdateState();
        }

        //------
        private void UpdateState() {
            // Text, icon, rewards, label and progress are refreshed first, and the state branch
            // below then only toggles visibility.
            RequiredHonor.TrySetText(Data.ChestInfo.RequiredHonor.ToString());
            UpdateChestIcon();
            UpdateReward();
            SetChestLabel();
            ProgressBarWidget.SetData(Data);

			// BLOCKED always shows the lock panel. Otherwise the chest counts as opened when
			// RequiredHonor ≤ Honor.FromHonor: with 300 required, FromHonor 300 gives opened and
			// FromHonor 250 gives next.
			if (Data.ChestInfo.Status != "BLOCKED") {
                if (Data.ChestInfo.RequiredHonor <= Data.Honor.FromHonor) {
                    SetOpenedState();
                } else {
                    SetNextChestState();
                }
            } else {
                SetClosedStatus();
            }
        }

        /// <summary>
        /// The next-chest state shows the label only, with neither the lock panel nor the opened
        /// badge.
        /// </summary>
        private void SetNextChestState() {
            LockPanel.TrySetActive(false);
            OpenedChestStatus.TrySetActive(false);
            ChestLabel.TrySetActive(true);
        }

        private void SetOpenedState() {
            LockPanel.TrySetActive(false);
            OpenedChestStatus.TrySetActive(true);
            ChestLabel.TrySetActive(true);
        }

        private void SetClosedStatus() {
            LockPanel.TrySetActive(true);
            OpenedChestStatus.TrySetActive(false);
            ChestLabel.TrySetActive(false);
            // One league colour is used for both the blocking league widget and the restriction
            // message.
            Color blockedChestColor = _colors.GetColor(Data.ChestInfo.LeagueType);
            // The blocked view always passes the fixed values 1 and 0 to SetLeague, whatever the
            // chest's division.
            BlockingLeagueInfo.SetLeague(Data.ChestInfo.LeagueType, 1, 0, blockedChestColor);
            BlockingMessage.TrySetText(Localization.GetText(_chestRestrictedLocKey));
            BlockingMessage.color = blockedChestColor;
        }

        private void SetChestLabel() {
            var leagueDivisionName = LeagueLocUtils.GetLeagueLocalizationString(Data.ChestInfo.LeagueType);
            ChestLabel.TrySetText(Localization.GetFormattedText(_chestNamingLocKey, leagueDivisionName));
            ChestLabel.color = _colors.GetColor(Data.ChestInfo.LeagueType);
        }

        private void UpdateReward() {
            // When ShowRewardHint is false, the panel is hidden and the reward list is not
            // rebuilt.
            if (!Data.ShowRewardHint) {
                RewardPanel.SetActive(false);
                return;
            }
            RewardPanel.SetActive(true);
            List<ContentItemInfo> rewards = new List<ContentItemInfo>();
            int shardsCount = 0;
            ContentItemInfo shard = null;
            // Splits shards from other contents, counting the shards and keeping one shard item.
            foreach (ContentItemInfo info in Data.ChestInfo.Contents) {
                if (info.Type == "SHARD") {
                    shardsCount++;
                    // Оставляем последний осколок а пока не знаем сколько их. Они приняты одинаковыми, поэтому неважно какой уже оставили. 
                    shard = info;
                } else {
                    rewards.Add(info);
                }
            }
            // For contents [GOLD, SHARD, SHARD, SHARD], the result is [GOLD, one aggregated shard
            // entry]. For [GOLD, SHARD], it is [GOLD, that shard].
            if (shardsCount > 0) {
                // добавляем осколки
                if (shardsCount == 1) {
                    // единственный осколок добавляем как есть - т.к. иначе будет некорректно отобрадаться кол-во (кол-во осколков, а не карт)
                    rewards.Add(shard);
                } else {
                    // несколько осколков - заменяем изображением на изображение общих осколков
                    const string shardsNameId = "AggregatedShards";
                    const string shardsType = "SHARD";
                    // A synthetic entry whose displayed value comes from the chest's ShardsLabelUI
                    // instead of any single shard.
                    rewards.Add(new AggregatedShardsInfo {Id = shardsNameId, Type = shardsType, ValueUiFriendly = Data.ChestInfo.ShardsLabelUI});
                }
            }
            // Sorting happens after aggregation, so the shard entry is ordered along with the
            // other rewards.
            ChestRewardSortingHelper.SortReward(rewards);
            RewardsDataGroup.SetData(rewards);
        }

        private void UpdateChestIcon() {
            // The icon always uses division 1 of the chest's league type.
            Chestcon.SetDivision(Data.ChestInfo.LeagueType, 1);
        }

        public void Dispose() {
            // Releases everything registered on this renderer with DisposeWith, including the
            // reward items and signal mappings.
            this.DisposeBy();
        }
    }

}
