/*
 * Reports a wallet change as ContentDelta items alongside the CurrentContent item list.
 */
using BattleMechs.Client.Message.Gacha.Reward;
namespace BattleMechs.Client.Message.Chest
{
    public class WalletUpdateMessage
    {
        public Collection<ContentItemInfo> ContentDelta;
        public Collection<ContentItemInfo> CurrentContent;
    }
}
