/*
 * One dropped item: the drop type, the player nickname, a currency count and the content item
 * details.
 */
using BattleMechs.Client.Message.Gacha.Reward;

namespace BattleMechs.Client.Message
{
    public class DropItem
    {
        public ContentItemInfo ContentItemInfo;
        public IdWithLong currencyCount;
        public string dropType;
        public string nickname;
    }
}
