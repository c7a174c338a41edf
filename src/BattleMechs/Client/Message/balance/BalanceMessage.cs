namespace BattleMechs.Client.Message.balance
{
    public class BalanceMessage
    {
        public object /*??*/ Data;
        public string Signature;
    }
}
