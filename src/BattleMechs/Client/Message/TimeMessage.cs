/*
 * Wraps a single time value counted in milliseconds.
 */
namespace BattleMechs.Client.Message
{
    public class TimeMessage
    {
        public long millis;
    }
}
