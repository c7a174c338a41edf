namespace BattleMechs.Client.Message.Buff
{
    public class ClientBuffInfo
    {
        public decimal Clan;
        public string Kind;
        public decimal Personal;
        public decimal Total;
    }
}
