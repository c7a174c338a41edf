/*
 * Holds the state behind a lottery gacha screen. The reward messages of a GachaContainerSettings
 * are wrapped in LuckyGachaRewardData items, and the screen moves through three states:
 * ExcludeItems, FirstRun and Run. SetGachaContainer must be called before anything else: it stores
 * the container, derives the state from the server statuses, rebuilds the wrappers and refreshes
 * RemainingItems. MarkExclude, StartGacha and ResetGachaFirstRun then change the state or the
 * local overrides without contacting the server. GachaViewModelFactory picks the view model class
 * from the container's view type string.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message.Gacha;
using BattleMechs.Client.Message.Gacha.Reward;
using MVCS.Services.Happenings;
using MVCS.Services.Happenings.Containers;
using Solvovel.App.Utils.Extensions;
using static Price;
using MVCS.View.Gacha.Lottery.Widgets;
using Game.Shards;
using Game.Core;
using Zenject;

namespace MVCS.View.Gacha.Lottery
{
    public class GachaContainerViewModel
    {
        protected internal GachaContainerSettings _container;
        public readonly List<LuckyGachaRewardData> RemainingItems = new List<LuckyGachaRewardData>();
        public readonly List<LuckyGachaRewardData> Rewards = new List<LuckyGachaRewardData>();

        public LuckyGachaViewState CurrentState { get; private set; }
        public bool IsMainReceived { get; private set; }
        public int NumExcluded { get; private set; }

        public CurrencyCount ResetPrice
        {
            get { return _container.ResetPrice; }
        }

        public int ExcludeCount
        {
            get { return _container.ExcludeCount; }
        }

        public CurrencyCount OpenPrice
        {
            get { return _container.OpenPrice; }
        }

        public string BannerId
        {
            get { return _container.LotteryStyleId; }
        }

        public long EndTime
        {
            get { return _container.ToTime; }
        }

        public string ViewType
        {
            get { return _container.GachaViewType; }
        }

        public string ContainerName
        {
            get { return _container.Name; }
        }

        /// <summary>
        /// Counts rewards whose effective Status (override first) is AVAILABLE and is true only for
        /// exactly one. For example, statuses DROPPED, DROPPED, AVAILABLE give true; with zero or
        /// two available it is false.
        /// </summary>
        public bool IsLastReward
        {
            get
            {
                var numAvailable = 0;
                foreach (var reward in Rewards)
                {
                    if (reward.Status == "AVAILABLE")
                        numAvailable++;
                }
                return numAvailable == 1;
            }
        }

        /// <summary>
        /// Returns null unless a main reward exists and its content type is SHARD. The current
        /// count is read from the wallet as a generic currency keyed by the shard id.
        /// </summary>
        public ShardRewardInfo MainShardRewardInfo
        {
            get
            {   
                var main = Rewards.Find(x => x.Message.IsMainReward);
                if (main == null || main.Message.ContentItemInfo.Type != "SHARD")
                    return null;

                var shardKey = main.Message.ContentItemInfo.Id;
                var price = CurrencyType.Generic(shardKey);
                var shardInfo = PlayerContext.ShardsService.GetShardInfo(shardKey);

                return new ShardRewardInfo
                {
                    Icon = PlayerContext.ShardsService.GetIconKey(shardKey),
                    CurrentCount = MenuContext.Wallet.GetCurrencyCount(price),
                    RequireCount = shardInfo.GetRequiredCount(shardInfo.FirstEntityClassId),
                    RewardId = main.Message.Id,
                    ContenItem = main.Message.ContentItemInfo
                };
            }
        }

        /// <summary>
        /// Returns null in every state but FirstRun, so the excluded ids are sent only with the
        /// first open after the exclusion choice.
        /// </summary>
        public List<string> GetFirstExcludedItems()
        {
            if (CurrentState != LuckyGachaViewState.FirstRun)
                return null;

            var resultList = new List<string>();
            foreach (var rewardData in Rewards)
            {
                if (rewardData.Status == "EXCLUDED")
                    resultList.Add(rewardData.Message.Id);
            }
            return resultList;
        }

        /// <summary>
        /// Order matters: CreateDataWrappers copies CurrentState into each wrapper, so the state
        /// must be calculated first.
        /// </summary>
        public virtual void SetGachaContainer(GachaContainerSettings gachaContainer, HappeningSettings happeningSettings)
        {
            _container = gachaContainer;
            CurrentState = CalculateCurrentState();
            CreateDataWrappers(_container.Rewards);
            
            UpdateRemainingItems();
        }

        /// <summary>
        /// Rebuilding drops any local OverrideStatus and sets NumExcluded back to zero.
        /// </summary>
        protected virtual void CreateDataWrappers(IList<GachaRewardMessage> rewards)
        {
            Rewards.Clear();
            NumExcluded = 0;
            foreach (var rewardMessage in rewards)
            {
                var rewardData = new LuckyGachaRewardData
                {
                    Message = rewardMessage,
                    GachaViewState = CurrentState,
                    OpenPrice = _container.OpenPrice
                };
                Rewards.Add(rewardData);
            }
        }

        /// <summary>
        /// Clicking an excluded item restores it and lowers the count. Clicking any other item
        /// excludes it only while NumExcluded is below ExcludeCount. With ExcludeCount 2 and two
        /// items already excluded, a third click changes nothing. Outside ExcludeItems the item is
        /// returned unchanged.
        /// </summary>
        public LuckyGachaRewardData MarkExclude(string itemId)
        {
            var rewardData = Rewards.Find(x => x.Message.Id == itemId);

            if (CurrentState != LuckyGachaViewState.ExcludeItems)
                return rewardData;

            if (rewardData.Status == "EXCLUDED")
            {
                NumExcluded--;
                rewardData.OverrideStatus = "AVAILABLE";
            }
            else if (NumExcluded < ExcludeCount)
            {
                rewardData.OverrideStatus = "EXCLUDED";
                NumExcluded++;
            }
            return rewardData;
        }

        /// <summary>
        /// Rebuilt from Rewards through the Filter extension, keeping wrappers whose effective
        /// Status is AVAILABLE.
        /// </summary>
        void UpdateRemainingItems()
        {
            RemainingItems.Clear();
            Rewards.Filter(x => x.Status == "AVAILABLE", RemainingItems);
        }

        /// <summary>
        /// Reads the raw server statuses, not the overrides. Any DROPPED reward means Run, even if
        /// some are also EXCLUDED. Otherwise any EXCLUDED reward means FirstRun, and otherwise the
        /// screen is still in exclusion selection. IsMainReceived is set as a side effect.
        /// </summary>
        protected virtual LuckyGachaViewState CalculateCurrentState()
        {
            var hasExcludedItems = false;
            var hasDroppedItems = false;
            IsMainReceived = false;

            foreach (var reward in _container.Rewards)
            {
                hasExcludedItems |= reward.Status == "EXCLUDED";
                hasDroppedItems |= reward.Status == "DROPPED";
                IsMainReceived |= (reward.IsMainReward && reward.Status == "DROPPED");
            }

            if (hasDroppedItems)
                return LuckyGachaViewState.Run;

            if(hasExcludedItems)
                return LuckyGachaViewState.FirstRun;
            
            return LuckyGachaViewState.ExcludeItems;
        }

        public void StartGacha()
        {
            CurrentState = LuckyGachaViewState.FirstRun;
            Rewards.ForEach(x => x.GachaViewState = LuckyGachaViewState.FirstRun);
            UpdateRemainingItems();
        }

        /// <summary>
        /// Overrides and RemainingItems are kept, so the exclusion choices already made stay
        /// visible when selection resumes.
        /// </summary>
        public void ResetGachaFirstRun()
        {
            CurrentState = LuckyGachaViewState.ExcludeItems;
            Rewards.ForEach(x => x.GachaViewState = LuckyGachaViewState.ExcludeItems);
        }

        /// <summary>
        /// Clearing the override makes Status fall back to the new server message.
        /// </summary>
        public void ApplyReward(GachaRewardMessage playerRewardMessage, int rewardIndex)
        {
            LuckyGachaRewardData rewardData = Rewards[rewardIndex];
            rewardData.Message = playerRewardMessage;
            rewardData.OverrideStatus = null;
        }
    }   

    public class LuckyGachaRewardData
    {
        public LuckyGachaViewState GachaViewState;
        public GachaRewardMessage Message;
        public CurrencyCount OpenPrice;
        public string OverrideStatus;

        /// <summary>
        /// A null or empty override means the server's own status is used.
        /// </summary>
        public string Status
        {
            get {return string.IsNullOrEmpty(OverrideStatus) ? this.Message.Status : OverrideStatus;}
        }
    }

    public class GachaViewModelFactory : IFactory<string, GachaContainerViewModel>, IValidatable
    {
        readonly DiContainer _container;

        public GachaViewModelFactory(DiContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// CARDS and WHEEL_OF_FORTUNE share the base class and MONOPOLY gets its subclass. Any
        /// other string throws ArgumentException.
        /// </summary>
        public GachaContainerViewModel Create(string gachaViewType)
        {
            switch (gachaViewType)
            {
                case "CARDS":
                case "WHEEL_OF_FORTUNE":
                    return _container.Instantiate<GachaContainerViewModel>();

                case "MONOPOLY":
                    return _container.Instantiate<MonopolyGachaContainerViewModel>();
            }
            throw new ArgumentException(string.Format("Undefined gacha container view model for gacha view type: {0}", gachaViewType));
        }

        /// <summary>
        /// Instantiates both view model types so the container can check that their dependencies
        /// resolve.
        /// </summary>
        public void Validate()
        {
            _container.Instantiate<GachaContainerViewModel>();
            _container.Instantiate<MonopolyGachaContainerViewModel>();
        }
    }
}
