/*
 * Virtual price: a currency and a long count, with an optional old count.
 */
namespace BattleMechs.Client.Message.Offer.Price
{
    public class OfferPriceVirtualMessage
    {
        public long count;
        public long? countOld;
        public string currency;
    }
}
