/*
 * One content item: its type, ID, value, nullable minimum value, promotion level and hangar slot.
 */
namespace BattleMechs.Client.Message.Gacha.Reward
{
    public class ContentItemInfo
    {
        public int HangarSlot;
        public string Id;
        public long? MinValue;
        public int PromotionLevel;
        public string Type;
        public long Value;
    }
}
