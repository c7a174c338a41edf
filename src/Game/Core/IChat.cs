/*
 * Chat channel contract covering sending state, message history, unread count, channel type,
 * history loading and read marking.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message.Chat;

namespace Game.Core
{
	public interface IChat
	{
		bool MessagesSending { get; }
		List<ChatHistoryRecord> Messages { get; }
		int UnreadMessageCount { get; }
		ChatType GetChatType { get; }
		bool IsLaunched();
		/// <summary>
		/// Both callbacks receive this chat. The Holder is passed by ref, so the implementation can
		/// assign the caller's variable.
		/// </summary>
		bool SendMessage(string text, Action<IChat> onSuccess, Action<IChat> onFailure, ref Holder holder);
		bool LoadHistory();
		void MarkAllAsRead();
		void RemoveHistoryFile();
	}
}
