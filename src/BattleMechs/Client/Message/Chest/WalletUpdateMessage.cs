namespace BattleMechs.Client.Message.Chest
{
    public class WalletUpdateMessage
    {
        public Collection<IdWithLong> CurrentContent;
    }
}
