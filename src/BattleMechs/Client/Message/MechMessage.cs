/*
 * One mech: id and item id, hangar slot and preset index, level, rank and matchmaking level,
 * current skin with acquired skins, slot contents, soft, hard and fast hard upgrade costs, and an
 * upgrade time as a double.
 */
namespace BattleMechs.Client.Message
{
    public class MechMessage
    {
        public Collection<string> acquiredSkins;
        public int hangarSlot;
        public int hardFastUpgradeCost;
        public int hardUpgradeCost;
        public string id;
        public string itemId;
        public int level;
        public int matchmakingLevel;
        public int presetIndex;
        public int rank;
        public string skin;
        public Collection<SlotsKeyValuePair> slots;
        public int softUpgradeCost;
        public double upgradeTime;
    }
}
