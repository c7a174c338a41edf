/*
 * Wrapper object holding a single int value.
 */
namespace BattleMechs.Client.Message
{
    public class IntBean
    {
        public int value;
    }
}
