/*
 * An offer price given as a real price and a virtual price.
 */
namespace BattleMechs.Client.Message.Offer.Price
{
    public class OfferPriceMessage
    {
        public OfferPriceRealMessage realPrice;
        public OfferPriceVirtualMessage virtualPrice;
    }
}
