/*
 * Quest list with skip price and free skips, next update time, video ad state, and a clan league
 * name with its ContentItemInfo rewards.
 */
using BattleMechs.Client.Message.Gacha.Reward;

namespace BattleMechs.Client.Message
{
    public class QuestList
    {
        public string ClanLeague;
        public Collection<ContentItemInfo> ClanLeagueUpdateRewards;
        public long NextUpdate;
        public VideoAdStateMessage VideoAd;
        public int freeSkips;
        public Collection<QuestInfo> quests;
        public int skipPrice;
    }
}
