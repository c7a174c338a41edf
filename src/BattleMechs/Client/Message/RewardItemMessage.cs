using BattleMechs.Client.Message.Gacha.Reward;

namespace BattleMechs.Client.Message
{
    public class RewardItemMessage
    {
        public long DeltaRoyalTokens;
        public Collection<IdWithLong> Shards;
        public long deltaFestival;
        public long deltaHard;
        public long deltaSoft;
        public int equipmentLevel;
        public int equipmentRank;
        public string equipmentType;
        public string itemType;
        public int mechLevel;
        public int mechRank;
        public string mechType;
        public Rarity rarity;
        public long value;
    }
}
