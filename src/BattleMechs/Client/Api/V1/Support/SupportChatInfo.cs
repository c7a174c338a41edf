namespace BattleMechs.Client.Api.V1.Support
{
	public class SupportChatInfo
	{
		/// <summary>
		/// The helpdesk a player's support chat goes to; the server names it by the member name.
		/// </summary>
		public enum HelpDeskType
		{
			Helpshift
		}
	}
}
