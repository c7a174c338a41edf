namespace BattleMechs.Client.Message.Offer
{
    public class OfferListMessage
    {
    }
}
