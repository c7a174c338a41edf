/*
 * Lists the rewards received from a battle chest, separate video-ad rewards, the league context
 * and a LimitReward flag.
 */
using BattleMechs.Client.Message.Gacha.Reward;

namespace BattleMechs.Client.Message.Chest
{
    public class BattleChestRewardMessage
    {
        public Collection<ContentItemInfo> AcquiredRewards;
        public int LeagueDivision;
        public string LeagueType;
        public bool LimitReward;
        public Collection<ContentItemInfo> VideoAdRewards;
    }
}
