/*
 * Seven mail messages that ChatManager posts to the inbox to report chat life-cycle and message
 * events. Each one carries the ChatType of the chat that raised it, so one subscriber can serve
 * clan, squad and duel chats alike. Each is built as an IMMEDIATE_NOTIFICATION whose message id is
 * generated from its own type name. So all instances of one class share the id of that class, and
 * the class alone tells subscribers which event happened.
 */
using I2.Loc;
using BattleMechs.Client.Api.V1.Communication;
using Game.Core;

namespace Game.Core
{
	public class ChatLaunched : Game.Mail.MailMessage
	{
		/// <summary>
		/// The id comes from the class's own type name, so copying a class without changing this
		/// typeof argument would give two event kinds the same id.
		/// </summary>
		public ChatLaunched(ChatType chat) :
			base(Game.Mail.MailMessage.StorageType.IMMEDIATE_NOTIFICATION,
			     Game.Mail.MailMessage.GenMessageId(typeof(ChatLaunched).ToString()))
		{
			Chat = chat;
		}

		public ChatType Chat { get; private set; }
	}

	public class ChatFinished : Game.Mail.MailMessage
	{
		public ChatFinished(ChatType chat) :
			base(Game.Mail.MailMessage.StorageType.IMMEDIATE_NOTIFICATION,
			     Game.Mail.MailMessage.GenMessageId(typeof(ChatFinished).ToString()))
		{
			Chat = chat;
		}

		public ChatType Chat { get; private set; }
	}

	public class ChatMessagesRead : Game.Mail.MailMessage
	{
		public ChatMessagesRead(ChatType chat) :
			base(Game.Mail.MailMessage.StorageType.IMMEDIATE_NOTIFICATION,
			     Game.Mail.MailMessage.GenMessageId(typeof(ChatMessagesRead).ToString()))
		{
			Chat = chat;
		}

		public ChatType Chat { get; private set; }
	}

	public class ChatMessagesSendLaunched : Game.Mail.MailMessage
	{
		public ChatMessagesSendLaunched(ChatType chat) :
			base(Game.Mail.MailMessage.StorageType.IMMEDIATE_NOTIFICATION,
			     Game.Mail.MailMessage.GenMessageId(typeof(ChatMessagesSendLaunched).ToString()))
		{
			Chat = chat;
		}

		public ChatType Chat { get; private set; }
	}

	public class ChatMessagesSendFinished : Game.Mail.MailMessage
	{
		public ChatMessagesSendFinished(ChatType chat) :
			base(Game.Mail.MailMessage.StorageType.IMMEDIATE_NOTIFICATION,
			     Game.Mail.MailMessage.GenMessageId(typeof(ChatMessagesSendFinished).ToString()))
		{
			Chat = chat;
		}

		public ChatType Chat { get; private set; }
	}

	public class ChatMessageAdded : Game.Mail.MailMessage
	{
		/// <summary>
		/// Message and Position are passed through unchanged from the chat's OnMessageAdded event;
		/// Position is whatever index that event reported.
		/// </summary>
		public ChatMessageAdded(ChatType chat, ChatHistoryRecord message, int position) :
			base(Game.Mail.MailMessage.StorageType.IMMEDIATE_NOTIFICATION,
			     Game.Mail.MailMessage.GenMessageId(typeof(ChatMessageAdded).ToString()))
		{
			Chat = chat;
			Message = message;
			Position = position;
		}

		public ChatType Chat { get; private set; }
		public ChatHistoryRecord Message { get; private set; }
		public int Position { get; private set; }
	}

	public class ChatMessageRemoved: Game.Mail.MailMessage
	{
		/// <summary>
		/// Unlike ChatMessageAdded, this carries no position; subscribers get only the removed
		/// record.
		/// </summary>
		public ChatMessageRemoved(ChatType chat, ChatHistoryRecord message) :
			base(Game.Mail.MailMessage.StorageType.IMMEDIATE_NOTIFICATION,
			     Game.Mail.MailMessage.GenMessageId(typeof(ChatMessageRemoved).ToString()))
		{
			Chat = chat;
			Message = message;
		}

		public ChatType Chat { get; private set; }
		public ChatHistoryRecord Message { get; private set; }
	}
}
