/*
 * Immediate-notification mail message that wraps a received channel message envelope and exposes
 * it read-only; its id is generated from the type name.
 */
using BattleMechs.Client.Api.V1.Communication;

namespace Game.Mail
{
	public class PhotonEventReceived : MailMessage
	{
		public PhotonEventReceived(ChannelMessageEnvelop message) : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(PhotonEventReceived).ToString()))
		{
			Message = message;
		}

		public ChannelMessageEnvelop Message
		{
			get;
			private set;
		}
	}
}
