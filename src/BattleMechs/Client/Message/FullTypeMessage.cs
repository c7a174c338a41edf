/*
 * Shared base for type catalogue entries: ID, display level and minimum player level, purchase
 * prices in several currencies, sell price, upgrade costs and time, and league score.
 * EquipmentFullTypeMessage extends it.
 */
namespace BattleMechs.Client.Message
{
    public class FullTypeMessage
    {
        public bool NextUpgradeRank;
        public int displayLevel;
        public Collection<IdWithLong> fmPrice;
        public int hardFastUpgradeCost;
        public int hardPrice;
        public int hardUpgradeCost;
        public string id;
        public int influencePrice;
        public int leagueScore;
        public int minPlayerLevel;
        public int rpPrice;
        public long sellSoftPrice;
        public Collection<IdWithLong> shardPrice;
        public int softPrice;
        public int softUpgradeCost;
        public int upgradeTime;
    }
}
