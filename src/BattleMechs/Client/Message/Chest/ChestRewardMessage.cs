/*
 * Describes one chest's contents, with its duration, league type and division, shard change, shard
 * label and status.
 */
using BattleMechs.Client.Message.Gacha.Reward;

namespace BattleMechs.Client.Message.Chest
{
    public class ChestRewardMessage
    {
        public Collection<ContentItemInfo> Contents;
        public long Duration;
        public int LeagueDivision;
        public string LeagueType;
        public int ShardsDelta;
        public string ShardsLabelUI;
        public string Status;
    }
}
