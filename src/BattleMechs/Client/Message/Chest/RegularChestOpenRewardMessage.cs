/*
 * Returns a base chest summary, a regular chest summary and the wallet changes after a chest is
 * opened.
 */
namespace BattleMechs.Client.Message.Chest
{
    public class RegularChestOpenRewardMessage
    {
        public ChestInfoLite ChestInfoLite;
        public RegularChestInfoLite RegularChestInfoLite;
        public WalletUpdateMessage WalletUpdateMessage;
    }
}
