/*
 * Extends ErrorMessage with an EulaUrl string, a helpdesk string and a PlayerSupportInfo.
 */
using BattleMechs.Client.Api.V1.Support;
namespace BattleMechs.Client.Message
{
    public class LoginErrorMessage : ErrorMessage
    {
        public string EulaUrl;
        public string helpdesk;
        public PlayerSupportInfo supportInfo;
    }
}
