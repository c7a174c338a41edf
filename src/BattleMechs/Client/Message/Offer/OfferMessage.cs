/*
 * One offer: id, type, items, price, timing by startTime and duration, required and disabled
 * levels, buyCount against maxBuyCount, discount, a frame flag and a template of ints.
 */
using BattleMechs.Client.Message.Offer.Item;
using BattleMechs.Client.Message.Offer.Price;

namespace BattleMechs.Client.Message.Offer
{
    public class OfferMessage
    {
        public int buyCount;
        public int disabledLevel;
        public int discount;
        public long duration;
        /// <summary>
        /// Nullable, so an unset first read time stays distinct from zero.
        /// </summary>
        public long? firstReadTime;
        public bool hasFrame;
        public string id;
        public Collection<OfferItemMessage> items;
        public int maxBuyCount;
        public OfferPriceMessage price;
        public int requiredLevel;
        public long startTime;
        public Collection<int> template;
        public string type;
    }
}
