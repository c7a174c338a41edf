namespace BattleMechs.Client.Message
{
    public class ShardsInfoMessage
    {
    }
}
