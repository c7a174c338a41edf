/*
 * Immediate-notification mail with no payload and a null id.
 */
using BattleMechs.Client.Api.V1.Duels;

namespace Game.Mail.DuelMailMessages
{
    public class DuelChangedLocalMessage : MailMessage
	{
		public DuelChangedLocalMessage() 
			: base(StorageType.IMMEDIATE_NOTIFICATION, null)
		{
		}
	}
}
