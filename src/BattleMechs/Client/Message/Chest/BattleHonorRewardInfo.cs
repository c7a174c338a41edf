/*
 * One honor milestone: its position, required honor, reward type, and acquired and hidden flags.
 */
namespace BattleMechs.Client.Message.Chest
{
    public class BattleHonorRewardInfo
    {
        public bool Hidden;
        public bool Acquired;
        public int Honor;
        public int Position;
        public string RewardType;
    }
}
