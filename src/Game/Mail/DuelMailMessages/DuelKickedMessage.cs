/*
 * Immediate-notification mail with a null id reporting a duel kick. Either constructor copies the
 * duel id from its server message and stores the given reason.
 */
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Duels;

namespace Game.Mail.DuelMailMessages
{
	public class DuelKickedMessage : MailMessage
	{
        public DuelKickedMessage(KickedFromDuel message, KickReason reason)
			:base(StorageType.IMMEDIATE_NOTIFICATION, null)
		{
			DuelId = message.DuelId;
			Reason = reason;
		}

		public DuelKickedMessage(KickedFromDuelByOtherPeer message, KickReason reason)
			:base(StorageType.IMMEDIATE_NOTIFICATION, null)
		{
			DuelId = message.DuelId;
			Reason = reason;
		}
		public string DuelId { get; private set; }
		public KickReason Reason { get; private set;}
	}
}
