/*
 * A mech item in an offer, with type id, skin id, level, rank and its equipment as
 * OfferItemEquipMessage entries.
 */
namespace BattleMechs.Client.Message.Offer.Item
{
    public class OfferItemMechMessage
    {
        public Collection<OfferItemEquipMessage> equips;
        public int level;
        public int rank;
        public string skinId;
        public string typeId;
    }
}
