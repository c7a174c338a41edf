/*
 * Sums up battle-chest progress: chest infos, chest rewards, current honor, division and honor
 * reward milestones.
 */
namespace BattleMechs.Client.Message.Chest
{
    public class BattleChestStatusMessage
    {
        public Collection<BattleChestInfoMessage> BattleChestInfoMessages;
        public Collection<BattleChestRewardMessage> ChestRewards;
        public int CurrentHonor;
        public IdWithLong Division;
        public Collection<BattleHonorRewardInfo> HonorRewards;
    }
}
