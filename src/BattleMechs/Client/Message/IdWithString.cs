/*
 * A string id paired with a string value; IdWithParams collects these.
 */
namespace BattleMechs.Client.Message
{
    public class IdWithString
    {
        public string id;
        public string value;
    }
}
