using BattleMechs.Client.Message.Gacha.Reward;

namespace BattleMechs.Client.Message
{
    /// <summary>
    /// What finishing a quest gives.
    /// </summary>
    public class QuestRewardMessage
    {
        public Collection<ContentItemInfo> Rewards;
    }
}
