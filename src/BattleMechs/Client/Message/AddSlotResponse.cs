/*
 * Reports the slot count after a slot has been added.
 */
namespace BattleMechs.Client.Message
{
    public class AddSlotResponse
    {
        public int currentCount;
    }
}
