namespace BattleMechs.Client.Message
{
    public class AcceptInviteToClanResponse
    {
    }
}
