namespace BattleMechs.Client.Message
{
    public class LaboratoryMessage
    {
        public ResearchInfo availablePremiumResearch;
        public ResearchInfo availableSimpleResearch;
        public int badge;
        public Collection<long> checkpoints;
        public double critMultiplier;
        public int firstPremiumHardPrice;
        public int firstPremiumRpReward;
        public long hard;
        public long labScores;
        public int level;
        public long levelStart;
        public int maxLabLevel;
        public long nextLevel;
        public Collection<ResearchInfo> researches;
        public long rp;
        public int slotsCount;
        public Collection<int> slotsLevels;
        public long soft;
        public float toNextDay;
    }
}
