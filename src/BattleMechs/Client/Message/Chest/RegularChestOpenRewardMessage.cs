namespace BattleMechs.Client.Message.Chest
{
    public class RegularChestOpenRewardMessage
    {
        public RegularChestInfoLite ChestInfoLite;
        public WalletUpdateMessage WalletUpdateMessage;
    }
}
