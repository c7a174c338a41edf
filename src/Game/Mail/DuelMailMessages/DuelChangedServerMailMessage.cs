/*
 * Immediate-notification mail with a null id that carries only the duel id from a server
 * DuelChanged message.
 */
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Duels;

namespace Game.Mail.DuelMailMessages
{
	public class DuelChangedServerMailMessage : MailMessage
	{
        public DuelChangedServerMailMessage(DuelChanged message)
			:base(StorageType.IMMEDIATE_NOTIFICATION, null)
		{
            DuelId = message.DuelId;
		}

        public string DuelId { get; private set; }
	}
}
