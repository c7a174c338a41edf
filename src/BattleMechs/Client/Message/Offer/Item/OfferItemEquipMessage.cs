/*
 * An equipment item in an offer: type id, level, rank and slot.
 */
namespace BattleMechs.Client.Message.Offer.Item
{
    public class OfferItemEquipMessage
    {
        public int level;
        public int rank;
        public int slot;
        public string typeId;
    }
}
