/*
 * Wraps a Collection of DronInfoMessage entries in one message.
 */
namespace BattleMechs.Client.Message
{
    public class AllDronsInfoMessage
    {
        public Collection<DronInfoMessage> drons;
    }
}
