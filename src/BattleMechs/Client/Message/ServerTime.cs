namespace BattleMechs.Client.Message
{
    public class ServerTime
    {
        public long ServerTimeMillis;
    }
}
