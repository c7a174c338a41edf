/*
 * Real price named by realSKU and fakeSKU, also carrying an OfferPriceVirtualMessage.
 */
namespace BattleMechs.Client.Message.Offer.Price
{
    public class OfferPriceRealMessage
    {
        public OfferPriceVirtualMessage VirtualPrice;
        public string fakeSKU;
        public string realSKU;
    }
}
