/*
 * Result of verifying a purchase: hard and soft deltas and totals, shards and festival money,
 * granted items and offer items, influence and rp counts, premium end time, a quest list and
 * video-ad state.
 */
using BattleMechs.Client.Message.Offer.Item;

namespace BattleMechs.Client.Message
{
    public class VerifyPurchaseResponse
    {
        public Collection<IdWithLong> Shards;
        public VideoAdStateMessage VideoAd;
        public int deltaHard;
        public int deltaSoft;
        public Collection<IdWithLong> festivalMoney;
        public int hardCount;
        public long influenceCount;
        public Collection<StringToIdWithType> items;
        public Collection<OfferItemMessage> offerItems;
        public long premiumUntil;
        public QuestList questList;
        public long rpCount;
        public long softCount;
    }
}
