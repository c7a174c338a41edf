/*
 * Pairs an int key with an IdWithType value as one slot entry.
 */
namespace BattleMechs.Client.Message
{
    public class SlotsKeyValuePair
    {
        public int key;
        public IdWithType value;
    }
}
