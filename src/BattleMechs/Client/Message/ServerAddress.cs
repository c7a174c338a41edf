/*
 * Host name and port pair for reaching a server.
 */
namespace BattleMechs.Client.Message
{
    public class ServerAddress
    {
        public string host;
        public int port;
    }
}
