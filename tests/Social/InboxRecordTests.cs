/*
 * Builds InboxRecordV2 objects from hand-made InboxMessage values and checks what each one
 * exposes: the payload decoded for its message type, the read flag, times turned into server
 * timestamps, and a round trip through InboxFileRecordV2. Every record is constructed directly,
 * with no server or cache file involved. The only shared state is the engine loop of the Engine
 * collection, which the constructor resets.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Inbox;
using Game.Inbox;
using UnityEngine;
using Xunit;
using NewsPayload = Game.Inbox.Notifications.News;

namespace Tests.Social
{
	/// <summary>
	/// The inbox records that the news and festival popups are raised from: a server message
	/// decoded by its type, kept in the cache file and read back.
	/// </summary>
	[Collection("Engine")]
	public class InboxRecordTests
	{
		public InboxRecordTests()
		{
			// xUnit builds a fresh instance for each test, so the engine loop is reset once before
			// every test in this class.
			EngineLoop.Reset();
		}

		/// <summary>
		/// The creation time is fixed in UTC so tests can compare CreatedAt with the same
		/// timestamp. availableTo stays null unless given, and the cached-record test relies on
		/// that.
		/// </summary>
		private static InboxMessage Message(string id, string type, string data, DateTime? availableTo = null)
		{
			return new InboxMessage
			{
				Id = id,
				Type = type,
				CreatedAt = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc),
				AvailbaleTo = availableTo,
				Data = data
			};
		}

		[Fact]
		public void NewsFromTheServerIsDecodedUnreadAndKeepsItsTimes()
		{
			// The JSON property names match NewsPayload's. ShowAt is sent but never checked, while
			// HideAt is.
			var record = new InboxRecordV2(Message("n1", InboxNotificationType.News,
				"{\"Title\":\"news/title\",\"Priority\":3,\"ShowAt\":100,\"HideAt\":200,\"Locales\":[\"en\",\"de\"]}",
				new DateTime(2026, 1, 3, 0, 0, 0, DateTimeKind.Utc)));

			Assert.False(record.Read);
			// Type holds the raw type string from the message, so this pins
			// InboxNotificationType.News to "NEWS".
			Assert.Equal("NEWS", record.Type);
			// Both times are compared as ServerTimeUtils timestamps rather than DateTime values,
			// so the record converts them when it is constructed.
			Assert.Equal(ServerTimeUtils.GetTimestamp(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc)), record.CreatedAt);
			Assert.Equal(ServerTimeUtils.GetTimestamp(new DateTime(2026, 1, 3, 0, 0, 0, DateTimeKind.Utc)), record.AvailableTo);
			var news = record.GetNotification<NewsPayload>();
			Assert.Equal("news/title", news.Title);
			Assert.Equal(3, news.Priority);
			Assert.Equal(200, news.HideAt);
			Assert.Equal(new List<string> { "en", "de" }, news.Locales);
		}

		[Fact]
		public void ACachedRecordComesBackReadWithTheSamePayload()
		{
			var record = new InboxRecordV2(Message("f1", InboxNotificationType.Festival, "{\"mode\":\"start\",\"festivalId\":\"july4\"}"));
			// A record built from a server message starts unread, so marking it read before
			// ToFileRecord shows that the flag is written to the file record and restored from it.
			record.MarkAsRead();

			InboxFileRecordV2 file = record.ToFileRecord();
			var restored = new InboxRecordV2(file);

			Assert.True(restored.Read);
			Assert.Equal("f1", restored.Id);
			Assert.Null(restored.AvailableTo);
			// Festival payloads decode into a plain string dictionary keyed by the JSON names
			// exactly as sent.
			var settings = restored.GetNotification<Dictionary<string, string>>();
			Assert.Equal("start", settings["mode"]);
			Assert.Equal("july4", settings["festivalId"]);
		}

		[Fact]
		public void UnknownTypesAndBrokenPayloadsGiveNoNotification()
		{
			// An unknown type and malformed JSON both leave Notification null, and neither makes
			// the constructor throw.
			Assert.Null(new InboxRecordV2(Message("u1", "SOMETHING_NEW", "{}")).Notification);
			Assert.Null(new InboxRecordV2(Message("b1", InboxNotificationType.News, "{not json")).Notification);
		}

		[Fact]
		public void ReadAndRemovedMarksNameTheirMessages()
		{
			// Readed and Removed messages carry a MessagesIds list naming other inbox messages by
			// their Id.
			var read = new InboxRecordV2(Message("r1", InboxNotificationType.Readed, "{\"MessagesIds\":[\"n1\",\"n2\"]}"));
			var removed = new InboxRecordV2(Message("r2", InboxNotificationType.Removed, "{\"MessagesIds\":[\"n3\"]}"));

			Assert.Equal(new[] { "n1", "n2" }, read.GetNotification<Game.Inbox.Notifications.Readed>().MessagesIds);
			Assert.Equal(new[] { "n3" }, removed.GetNotification<Game.Inbox.Notifications.Removed>().MessagesIds);
		}
	}
}
