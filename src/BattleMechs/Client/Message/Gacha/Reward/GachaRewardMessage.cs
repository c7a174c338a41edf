/*
 * One gacha reward: the content item, its ID, rarity and status strings, and a main-reward flag.
 */
namespace BattleMechs.Client.Message.Gacha.Reward
{
    public class GachaRewardMessage
    {
        public ContentItemInfo ContentItemInfo;
        public string Id;
        public bool IsMainReward;
        public string Rarity;
        public string Status;
    }
}
