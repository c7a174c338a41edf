/*
 * Wraps a Collection of RareItemsDropMessage entries in one message.
 */
namespace BattleMechs.Client.Message.Gacha
{
    public class AllRareDropMessage
    {
        public Collection<RareItemsDropMessage> List;
    }
}
