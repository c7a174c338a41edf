/*
 * An int key paired with an int value.
 */
namespace BattleMechs.Client.Message
{
    public class IntPair
    {
        public int key;
        public int value;
    }
}
