/*
 * One map entry from a string key to a string value.
 */
namespace BattleMechs.Client.Message
{
    public class StringToString
    {
        public string key;
        public string value;
    }
}
