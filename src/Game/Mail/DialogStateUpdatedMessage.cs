/*
 * Mail announcing a dialog's state. CREATED is stored as a long-term notification with a generated
 * id; DESTROYED and SHOWN are immediate notifications with a null id.
 */
using Game.Mail;
using GameUI;

namespace Game.Mail
{
	public class DialogStateUpdatedMessage : MailMessage
	{
		public DialogStateUpdatedMessage(DialogBehaviour dialog, DialogState state)
		{
			UpdatedDialog = dialog;

			if (state == DialogState.CREATED)
			{
				MailType = StorageType.LONGTERM_NOTIFICATION;
				Id = GenMessageId("Window");
			}
			else
			{
				MailType = StorageType.IMMEDIATE_NOTIFICATION;
				Id = null;
			}

			State = state;
		}

		public DialogBehaviour UpdatedDialog { get; private set; }
		public DialogState State { get; private set; }

		public enum DialogState
		{
			CREATED,
			DESTROYED,
			SHOWN
		}
	}
}
