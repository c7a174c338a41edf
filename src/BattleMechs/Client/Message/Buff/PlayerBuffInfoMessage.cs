/*
 * Holds a player's active and stored buffs together with the wallet state as a
 * VerifyPurchaseResponse.
 */
using BattleMechs.Client.Message.Player;

namespace BattleMechs.Client.Message.Buff
{
    public class PlayerBuffInfoMessage
    {
        public Collection<ActiveBuff> ActiveBuffs;
        public VerifyPurchaseResponse PlayerWalletState;
        public Collection<StoredBuff> StoredBuffs;
    }
}
