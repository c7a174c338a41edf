/*
 * Holds a Collection of MechMessage entries.
 */
namespace BattleMechs.Client.Message
{
    public class MechMessageList
    {
        public Collection<MechMessage> mechs;
    }
}
