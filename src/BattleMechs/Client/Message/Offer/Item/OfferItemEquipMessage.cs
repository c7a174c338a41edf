namespace BattleMechs.Client.Message.Offer.Item
{
    public class OfferItemEquipMessage
    {
    }
}
