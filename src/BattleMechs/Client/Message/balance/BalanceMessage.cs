/*
 * Pairs a balance data message with a signature string.
 */
namespace BattleMechs.Client.Message.balance
{
    public class BalanceMessage
    {
        public BalanceDataMessage Data;
        public string Signature;
    }
}
