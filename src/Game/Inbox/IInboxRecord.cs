/*
 * One inbox entry: id, type, creation time and optional expiry, read flag, payload with typed
 * access, and conversion to a file record.
 */
using System;
using BattleMechs.Client.Api.V1.Inbox;

namespace Game.Inbox
{
	public interface IInboxRecord
	{
		string Id { get; }
		string Type { get; }
		long CreatedAt { get; }
		Nullable<long> AvailableTo { get; }
		bool Read { get; }
		object Notification { get; }
		T GetNotification<T>();
		void MarkAsRead();
		InboxFileRecord ToFileRecord();
	}
}
