namespace BattleMechs.Client.Message.Offer.Price
{
    public class OfferPriceRealMessage
    {
        public OfferPriceMessage VirtualPrice;
        public string fakeSKU;
        public string realSKU;
    }
}
