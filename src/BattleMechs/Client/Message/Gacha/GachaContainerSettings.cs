/*
 * Configures one gacha container: its identity, name, description and view style, active time
 * window, open and reset prices, listed items and rewards, exclusion count, ordering and carousel
 * flag, plus the monopoly and video ad settings. Items is a List while Rewards is a Collection, so
 * the two are read through different types.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message.Gacha.Reward;

namespace BattleMechs.Client.Message.Gacha
{
    public class GachaContainerSettings
    {
        public string ChestType;
        public string Description;
        public int ExcludeCount;
        public long FromTime;
        public string GachaViewType;
        public string Id;
        public bool IsNew;
        public List<RewardItemMessage> Items;
        public LotteryLabelMessage Label;
        public string LotteryStyleId;
        public MonopolyContainerSettings Monopoly;
        public string Name;
        public IdWithLong OpenPrice;
        public int Order;
        public IdWithLong ResetPrice;
        public Collection<GachaRewardMessage> Rewards;
        public bool ShowInCarousel;
        public long ToTime;
        public string TrackId;
        public VideoAdStateMessage VideoAd;
    }
}
