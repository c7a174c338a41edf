/*
 * Result after a quest ends: the updated quest list, soft, hard and rp money, influence, shards,
 * premiumUntil, item type, skip price and free skips, and a VerifyPurchaseResponse as a wallet
 * update.
 */
using BattleMechs.Client.Message.Chest;

namespace BattleMechs.Client.Message
{
    public class QuestEndResult
    {
        public Collection<IdWithLong> Shards;
        public VerifyPurchaseResponse WalletUpdateMessage;
        public int freeSkips;
        public long hardMoney;
        public long influence;
        public string itemType;
        public long premiumUntil;
        public Collection<QuestInfo> quests;
        public long rpMoney;
        public int skipPrice;
        public long softMoney;
    }
}
