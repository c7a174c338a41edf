/*
 * Sends chat and inbox requests through ApplicationContext.HangarClient, filling one command or
 * query from each method's arguments. Chat calls use "v1/" paths and inbox calls use "inbox-v1/"
 * paths. Nullable limits, ids and dates are copied into the request as they are, so a null
 * argument stays null there.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Communication;
using BattleMechs.Client.Api.V1.Inbox;
using BattleMechs.Client.Api.V1.Notifications;
using Game.Core;

namespace BattleMechs.Client
{
	public class CommunicationResource : AbstractResource
	{
		public CommunicationResource() : base("communication")
		{
		}

		public Holder PublishChatMessage(Channel channel, string message, Action<TextMessage> onSuccess, ErrorCallback onFailure)
		{
			var serverCommand = new PublishChatMessageCommand
			{
				Channel = channel,
				Message = message
			};

			return ApplicationContext.HangarClient.Request("v1/publish_chat_message", serverCommand, onSuccess, onFailure);
		}

		public Holder GetPersistentMessages(Channel channel, int? maxMsgCount, string lastMsgId, Action<IEnumerable<ChannelMessageEnvelop>> onSuccess, ErrorCallback onFailure)
		{
			// The caller sets both the starting point and the size of the read: lastMsgId goes in
			// FromId and maxMsgCount in Limit.
			var cmd = new GetPersistentMessagesQuery
			{
				Channel = channel,
				Limit = maxMsgCount,
				FromId = lastMsgId
			};

			return ApplicationContext.HangarClient.Request("v1/get_persistent_messages", cmd, onSuccess, onFailure);
		}

		public Holder GetInboxMessages(int? limit, string fromMsgId, DateTime? fromDate, DateTime? toDate, Action<IEnumerable<ChannelMessageEnvelop>> onSuccess, ErrorCallback onFailure)
		{
			var cmd = new GetInboxCommand()
			{
				Limit = limit,
				FromMessageId = fromMsgId,
				FromDate = fromDate,
				ToDate = toDate
			};

			return ApplicationContext.HangarClient.Request("inbox-v1/GetInbox", cmd, onSuccess, onFailure);
		}

		public Holder GetInboxMessages2(int? limit, string fromMsgId, DateTime? fromDate, DateTime? toDate, Action<GetInboxResponse> onSuccess, ErrorCallback onFailure)
		{
			// Builds the same GetInboxCommand as GetInboxMessages, but sends it to "GetInboxV2"
			// and expects one GetInboxResponse instead of a sequence of envelopes.
			var cmd = new GetInboxCommand()
			{
				Limit = limit,
				FromMessageId = fromMsgId,
				FromDate = fromDate,
				ToDate = toDate
			};

			return ApplicationContext.HangarClient.Request("inbox-v1/GetInboxV2", cmd, onSuccess, onFailure);
		}

		public Holder MarkMessagesAsRead(List<string> ids, Action onSuccess, ErrorCallback onFailure)
		{
			// The id list is sent as given; nothing here checks it for null, empty or duplicate
			// entries.
			var cmd = new MarkAsReadedCommand()
			{
				MessagesIds = ids
			};
			
			return ApplicationContext.HangarClient.Request("inbox-v1/MarkAsReaded", cmd, onSuccess, onFailure);
		}

		public Holder RemoveInboxMessages(List<string> ids, Action onSuccess, ErrorCallback onFailure)
		{
			// Mirrors MarkMessagesAsRead, using a RemoveCommand on the "Remove" path.
			var cmd = new RemoveCommand()
			{
				MessagesIds = ids
			};
			
			return ApplicationContext.HangarClient.Request("inbox-v1/Remove", cmd, onSuccess, onFailure);
		}
	}
}
