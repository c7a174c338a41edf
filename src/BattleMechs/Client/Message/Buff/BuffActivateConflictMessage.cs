namespace BattleMechs.Client.Message.Buff
{
    public class BuffActivateConflictMessage
    {
        public IdWithString CurrentBuffId;
        public IdWithString NewBuffId;
    }
}
