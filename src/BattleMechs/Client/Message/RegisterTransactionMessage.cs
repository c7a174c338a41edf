/*
 * Transaction registration: an inbox id with payload and signature strings.
 */
namespace BattleMechs.Client.Message
{
    public class RegisterTransactionMessage
    {
        public string inboxId;
        public string payload;
        public string signature;
    }
}
