/*
 * Record of one honor change: the honor before and after, the honor at the start of the session,
 * the honor reward info, and an optional chest reward. All values are fixed by the constructor
 * except Issued, which callers can set afterwards.
 */
using BattleMechs.Client.Message.Chest;

namespace MVCS.View.Chest.Battle
{
    public class HonorAddition
    {
        /// <summary>
        /// Argument order differs from property order: oldHonor becomes FromHonor, newHonor becomes
        /// ToHonor and startingHonor becomes PrevSessionHonor.
        /// </summary>
        public HonorAddition(int oldHonor, int newHonor, int startingHonor, BattleHonorRewardInfo honorReward,
            BattleChestRewardMessage reward = null)
        {
            PrevSessionHonor = startingHonor;
            HonorReward = honorReward;
            ToHonor = newHonor;
            FromHonor = oldHonor;
            Reward = reward;
        }

        public int FromHonor { get; private set; }
        
        public int ToHonor { get; private set; }
        
        public int PrevSessionHonor { get; private set; }
        
        public BattleHonorRewardInfo HonorReward { get; private set; }

        public BattleChestRewardMessage Reward { get; private set; }
        
        public bool Issued { get; set; }
    }
}
