/*
 * Wrapper object holding an int array; null until assigned.
 */
namespace BattleMechs.Client.Message
{
    public class IntList
    {
        public int[] ints;
    }
}
