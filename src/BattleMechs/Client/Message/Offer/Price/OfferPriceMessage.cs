namespace BattleMechs.Client.Message.Offer.Price
{
    public class OfferPriceMessage
    {
        public OfferPriceMessage realPrice;
        public OfferPriceMessage virtualPrice;
    }
}
