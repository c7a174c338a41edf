/*
 * Groups DropItem entries under an ID and a gacha style ID.
 */
namespace BattleMechs.Client.Message.Gacha
{
    public class RareItemsDropMessage
    {
        public string GachaStyleId;
        public string Id;
        public Collection<DropItem> list;
    }
}
