namespace BattleMechs.Client.Message
{
    public class MasterServersMessage
    {
        public Collection<string> servers;
    }
}
