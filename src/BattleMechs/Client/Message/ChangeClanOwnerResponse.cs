namespace BattleMechs.Client.Message
{
    public class ChangeClanOwnerResponse
    {
    }
}
