using BattleMechs.Client.Api.V1.Support;
namespace BattleMechs.Client.Message
{
    public class LoginErrorMessage
    {
        public string helpdesk;
        public PlayerSupportInfo supportInfo;
    }
}
