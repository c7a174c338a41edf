namespace BattleMechs.Client.Message
{
    public class LoginErrorMessage
    {
        public string helpdesk;
        public PlayerSupportInfo supportInfo;
    }
}
