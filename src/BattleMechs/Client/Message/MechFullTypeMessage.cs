namespace BattleMechs.Client.Message
{
    public class MechFullTypeMessage
    {
        public bool NextUpgradeRank;
        public Collection<SlotsKeyValuePair> defaultEquipments;
        public int displayLevel;
        public int hardFastUpgradeCost;
        public int hardUpgradeCost;
        public string id;
        public bool inShop;
        public bool isPremium;
        public int leagueScore;
        public int level;
        public int minPlayerLevel;
        public int rank;
        public long sellSoftPrice;
        public Collection<IdWithLong> shardPrice;
        public string skin;
        public int softUpgradeCost;
        public double upgradeTime;
    }
}
