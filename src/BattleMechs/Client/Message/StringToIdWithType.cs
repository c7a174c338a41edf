/*
 * One map entry from a string key to an IdWithType value.
 */
namespace BattleMechs.Client.Message
{
    public class StringToIdWithType
    {
        public string key;
        public IdWithType value;
    }
}
