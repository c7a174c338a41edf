/*
 * Kinds of item an offer can contain, such as currency, mechs or shards.
 */
namespace Game.Offers
{
    public enum OfferItemType
    {
        Currency,
        Equip,
        Mech,
        Premium,
        Shards,
    }
}
