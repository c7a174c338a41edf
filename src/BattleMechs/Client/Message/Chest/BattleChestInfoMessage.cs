/*
 * Describes one battle chest: its contents, required honor, league type and division, shard
 * change, shard label and status string.
 */
using BattleMechs.Client.Message.Gacha.Reward;

namespace BattleMechs.Client.Message.Chest
{
    public class BattleChestInfoMessage
    {
        public Collection<ContentItemInfo> Contents;
        public int LeagueDivision;
        public string LeagueType;
        public int RequiredHonor;
        public int ShardsDelta;
        public string ShardsLabelUI;
        public string Status;
    }
}
