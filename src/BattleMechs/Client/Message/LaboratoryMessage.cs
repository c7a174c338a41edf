/*
 * Laboratory state in one message: all researches plus the available simple and premium
 * ResearchInfo, checkpoints, level, start, next and maximum levels, a slot count with per-slot
 * levels, badge, lab scores, crit multiplier, first premium price and reward, time to next day,
 * and hard, soft and rp balances as longs. Nothing here ties the size of slotsLevels to
 * slotsCount.
 */
namespace BattleMechs.Client.Message
{
    public class LaboratoryMessage
    {
        public ResearchInfo availablePremiumResearch;
        public ResearchInfo availableSimpleResearch;
        public int badge;
        public Collection<LaboratoryCheckpoint> checkpoints;
        public double critMultiplier;
        public int firstPremiumHardPrice;
        public int firstPremiumRpReward;
        public long hard;
        public int labScores;
        public int level;
        public int levelStart;
        public int maxLabLevel;
        public int nextLevel;
        public Collection<ResearchInfo> researches;
        public long rp;
        public int slotsCount;
        public Collection<int> slotsLevels;
        public long soft;
        public float toNextDay;
    }
}
