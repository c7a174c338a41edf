namespace BattleMechs.Client.Message.Gacha
{
    public class GachaOpenMessage
    {
        public byte Count;
    }
}
