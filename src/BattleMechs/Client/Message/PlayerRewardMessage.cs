/*
 * Reward payload holding hard, soft, rp and influence amounts, premiumUntil, shards and festival
 * money as IdWithLong pairs, reward items, gacha rewards, and gacha container and perma gacha
 * bonus settings, whose types come from the Gacha namespaces.
 */
using BattleMechs.Client.Message.Gacha;
using BattleMechs.Client.Message.Gacha.Reward;

namespace BattleMechs.Client.Message
{
    public class PlayerRewardMessage
    {
        public Collection<IdWithLong> FestivalMoney;
        public long Influence;
        public GachaContainerSettings OverrideContainer;
        public Collection<GachaRewardMessage> Rewards;
        public Collection<IdWithLong> Shards;
        public long hardCount;
        public Collection<RewardItemMessage> items;
        public PermaGachaBonusSettings permaGachaBonusSettings;
        public long premiumUntil;
        public long rpCount;
        public long softCount;
    }
}
