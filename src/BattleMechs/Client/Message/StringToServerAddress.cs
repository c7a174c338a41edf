/*
 * One map entry from a string key to a server address.
 */
namespace BattleMechs.Client.Message
{
    public class StringToServerAddress
    {
        public string key;
        public ServerAddress value;
    }
}
