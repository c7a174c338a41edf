namespace BattleMechs.Client.Message
{
    public class IdWithLong
    {
        public string id;
        public long value;
    }
}
