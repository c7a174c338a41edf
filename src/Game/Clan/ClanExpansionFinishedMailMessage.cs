/*
 * Mail message posted when the clan expansion event ends.
 */
using Game.Mail;

namespace Game.Clan
{
	public class ClanExpansionFinishedMailMessage : MailMessage
	{
		public ClanExpansionFinishedMailMessage()
		{
		}
	}
}
