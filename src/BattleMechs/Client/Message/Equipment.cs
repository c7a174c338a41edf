/*
 * One owned equipment item: its IDs, the mech and slot it sits in, level, rank, matchmaking level,
 * upgrade costs and upgrade time.
 */
namespace BattleMechs.Client.Message
{
    public class Equipment
    {
        public int hardFastUpgradeCost;
        public int hardUpgradeCost;
        public string id;
        public string itemId;
        public int level;
        public int matchmakingLevel;
        public string mechId;
        public int rank;
        public int slotNumber;
        public int softUpgradeCost;
        public int upgradeTime;
    }
}
