/*
 * Lists master servers as a Collection of StringToServerAddress entries.
 */
namespace BattleMechs.Client.Message
{
    public class MasterServersMessage
    {
        public Collection<StringToServerAddress> servers;
    }
}
