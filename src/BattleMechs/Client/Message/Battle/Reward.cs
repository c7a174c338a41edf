/*
 * Describes one reward: its type and count, soft, hard and experience amounts with their
 * multipliers, extra currencies as IdWithLong pairs, festival multipliers, the honor multiplier
 * and a mech ID.
 */
namespace BattleMechs.Client.Message.Battle
{
    public class Reward
    {
        public Collection<FestivalMultiplierMessage> FestivalMultiplier;
        public int HonorMultiplier;
        public int count;
        public int expAmount;
        public int expMultiplier;
        public int hardAmount;
        public string mechId;
        public Collection<IdWithLong> money;
        public string rewardType;
        public int softAmount;
        public int softMultiplier;
    }
}
