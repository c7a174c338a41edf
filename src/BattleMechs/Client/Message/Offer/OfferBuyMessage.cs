/*
 * Buy message naming an offer by id, together with its OfferAnalytics.
 */
namespace BattleMechs.Client.Message.Offer
{
    public class OfferBuyMessage
    {
        public OfferAnalytics analytics;
        public string id;
    }
}
