/*
 * Describes one reward item: currency deltas, a shards entry, a chest id, the mech or equipment
 * type with its level and rank, the upgrade type, the rarity and a value.
 */
using BattleMechs.Client.Message.Gacha.Reward;

namespace BattleMechs.Client.Message
{
    public class RewardItemMessage
    {
        public long DeltaRoyalTokens;
        public IdWithLong Shards;
        public string chestId;
        public long deltaFestival;
        public long deltaHard;
        public long deltaSoft;
        public int equipmentLevel;
        public int equipmentRank;
        public string equipmentType;
        public UpgradeType itemType;
        public int mechLevel;
        public int mechRank;
        public string mechType;
        public Rarity rarity;
        public long value;
    }
}
