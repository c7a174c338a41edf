using System;
using System.Collections.Generic;
using System.IO;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Communication;
using BattleMechs.Client.Message;
using Game.Mail;
using JsonFx.Json;
using Scripts.Utils;
using UnityEngine;

namespace Game.Core
{
	/// <summary>
	/// A chat on one channel: its history is kept in a file per channel, newest message first,
	/// brought up to date with the server's persistent messages after the last one kept, and grown
	/// by the messages the hangar pushes for the channel. Events tell of each change.
	/// </summary>
	public abstract class Chat : IChat, IMailSubscriber<PhotonEventReceived>
	{
		/// <summary>At most this many messages are kept; the oldest leave first.</summary>
		public const int MaxMessages = 100;

		private class Cache
		{
			public long LastReadTime;
			public List<ChatHistoryRecord> Records;
		}

		private readonly Channel _channel;
		private readonly ChatType _type;
		private readonly string _kind;
		private readonly ProtoSerializer _serializer = new ProtoSerializer();
		private List<ChatHistoryRecord> _records = new List<ChatHistoryRecord>();
		private long _lastReadTime;
		private bool _launched;
		private Holder _historyHolder;
		private Holder _sendHolder;

		public event Action<Chat> OnLaunched;
		public event Action<Chat> OnFinished;
		public event Action<Chat> OnMessagesSendLaunched;
		public event Action<Chat> OnMessagesSendFinished;
		public event Action<Chat> OnMessagesRead;
		public event Action<Chat, ChatHistoryRecord, int> OnMessageAdded;
		public event Action<Chat, ChatHistoryRecord> OnMessageRemoved;

		/// <summary>
		/// kind: the name the chat's history file takes (see DeleteHistory).
		/// </summary>
		protected Chat(Channel channel, ChatType type, string kind)
		{
			_channel = channel;
			_type = type;
			_kind = kind;
		}

		public Channel Channel
		{
			get { return _channel; }
		}

		public ChatType GetChatType
		{
			get { return _type; }
		}

		public bool MessagesSending
		{
			get { return _sendHolder != null; }
		}

		/// <summary>
		/// A copy of the history, newest message first.
		/// </summary>
		public List<ChatHistoryRecord> Messages
		{
			get { return new List<ChatHistoryRecord>(_records); }
		}

		/// <summary>
		/// Other players' messages newer than the last read one.
		/// </summary>
		public int UnreadMessageCount
		{
			get
			{
				int count = 0;
				foreach (ChatHistoryRecord record in _records)
				{
					if (record.Time > _lastReadTime && record.ProfileId != global::Player.id)
						count++;
				}
				return count;
			}
		}

		public bool IsLaunched()
		{
			return _launched;
		}

		/// <summary>
		/// Reads the kept history, starts listening to the channel and asks for what is new.
		/// </summary>
		public void Launch()
		{
			if (_launched)
				return;

			LoadFile();
			_launched = true;
			MailMessenger.Subscribe<PhotonEventReceived>(this);
			if (OnLaunched != null)
				OnLaunched(this);
			LoadHistory();
		}

		public void Finish()
		{
			if (!_launched)
				return;

			MailMessenger.Unsubscribe<PhotonEventReceived>(this);
			_historyHolder.SafeRelease();
			_historyHolder = null;
			_sendHolder.SafeRelease();
			_sendHolder = null;
			SaveFile();
			_launched = false;
			if (OnFinished != null)
				OnFinished(this);
		}

		/// <summary>
		/// Asks the server for the channel's messages after the newest one kept; false while not
		/// launched or while a load runs.
		/// </summary>
		public bool LoadHistory()
		{
			if (!_launched || _historyHolder != null)
				return false;

			string lastId = _records.Count > 0 ? _records[0].Id : null;
			bool answered = false;
			Holder request = RestApiClient.CommunicationResource.GetPersistentMessages(_channel, MaxMessages, lastId,
				envelops => { answered = true; OnHistoryLoaded(envelops); },
				(status, error, message) => { answered = true; OnHistoryFailed(status, error, message); });
			// An answer given at once has already ended the load.
			if (!answered)
				_historyHolder = request;
			return true;
		}

		/// <summary>
		/// Publishes a text on the channel; false when not launched, while another send runs or
		/// for an empty text. The message itself comes back through the channel.
		/// </summary>
		public bool SendMessage(string text, Action<IChat> onSuccess, Action<IChat> onFailure, ref Holder holder)
		{
			if (!_launched || _sendHolder != null || string.IsNullOrEmpty(text) || text.Trim().Length == 0)
				return false;

			if (OnMessagesSendLaunched != null)
				OnMessagesSendLaunched(this);

			bool answered = false;
			Holder request = RestApiClient.CommunicationResource.PublishChatMessage(_channel, text,
				message =>
				{
					answered = true;
					_sendHolder = null;
					if (OnMessagesSendFinished != null)
						OnMessagesSendFinished(this);
					if (onSuccess != null)
						onSuccess(this);
				},
				(status, error, errorMessage) =>
				{
					answered = true;
					_sendHolder = null;
					if (OnMessagesSendFinished != null)
						OnMessagesSendFinished(this);
					if (onFailure != null)
						onFailure(this);
				});
			// An answer given at once has already ended the send.
			if (!answered)
				_sendHolder = request;
			holder = request;
			return true;
		}

		public void MarkAllAsRead()
		{
			if (_records.Count == 0 || _records[0].Time <= _lastReadTime)
				return;

			_lastReadTime = _records[0].Time;
			SaveFile();
			if (OnMessagesRead != null)
				OnMessagesRead(this);
		}

		public void RemoveHistoryFile()
		{
			DeleteFile(FileName);
		}

		public void MailReceived(PhotonEventReceived message)
		{
			if (message.Message != null && AddEnvelop(message.Message))
				SaveFile();
		}

		/// <summary>
		/// Whether a message belongs in this chat's history (the clan chat hides what was said
		/// before the player joined).
		/// </summary>
		protected virtual bool Accepts(ChatHistoryRecord record)
		{
			return true;
		}

		/// <summary>Removes the kept history of the chat of this kind on the channel with this id.</summary>
		protected static void DeleteHistory(string kind, string id)
		{
			DeleteFile(HistoryFileName(kind, id));
		}

		private string FileName
		{
			get { return HistoryFileName(_kind, _channel.Id); }
		}

		private static string HistoryFileName(string kind, string id)
		{
			return Path.Combine(Application.persistentDataPath, "chat_" + kind + "_" + id + ".json");
		}

		private static void DeleteFile(string fileName)
		{
			try
			{
				if (File.Exists(fileName))
					File.Delete(fileName);
			}
			catch (Exception e)
			{
				Debug.LogWarning("[Chat] can't remove " + fileName + ": " + e.Message);
			}
		}

		private void OnHistoryLoaded(IEnumerable<ChannelMessageEnvelop> envelops)
		{
			_historyHolder = null;
			if (envelops == null)
				return;

			bool added = false;
			foreach (ChannelMessageEnvelop envelop in envelops)
				added |= AddEnvelop(envelop);
			if (added)
				SaveFile();
		}

		private void OnHistoryFailed(int status, ResponseError error, ErrorMessage message)
		{
			_historyHolder = null;
		}

		/// <summary>
		/// Adds an envelope's message in time order, if it is a text of this channel not yet kept;
		/// the oldest message leaves when there are too many.
		/// </summary>
		private bool AddEnvelop(ChannelMessageEnvelop envelop)
		{
			if (envelop.Data == null || string.IsNullOrEmpty(envelop.Id) || _records.Exists(r => r.Id == envelop.Id))
				return false;

			TextMessage text;
			try
			{
				text = (TextMessage)Mail.NotificationExtractor.Deserialize(_serializer, typeof(TextMessage), envelop.Data);
			}
			catch (Exception)
			{
				return false;
			}
			if (text == null || !IsThisChannel(text.Channel))
				return false;

			var record = new ChatHistoryRecord
			{
				Id = envelop.Id,
				Time = (long)(envelop.CreatedAt - new DateTime(1970, 1, 1)).TotalMilliseconds,
				ProfileId = text.SenderId,
				Text = text.Text,
				TextKey = text.TextKey,
				Args = text.Args,
				System = !string.IsNullOrEmpty(text.TextKey),
				ByAdmin = text.ByAdmin
			};
			if (!Accepts(record))
				return false;

			int position = 0;
			while (position < _records.Count && _records[position].Time > record.Time)
				position++;
			_records.Insert(position, record);
			if (OnMessageAdded != null)
				OnMessageAdded(this, record, position);

			if (_records.Count > MaxMessages)
			{
				ChatHistoryRecord oldest = _records[_records.Count - 1];
				_records.RemoveAt(_records.Count - 1);
				if (OnMessageRemoved != null)
					OnMessageRemoved(this, oldest);
			}
			return true;
		}

		private bool IsThisChannel(Channel channel)
		{
			return channel != null && channel.GetType() == _channel.GetType() && channel.Id == _channel.Id;
		}

		/// <summary>
		/// A file that can't be read, or whose newest message has no server id, is dropped and the
		/// history is fetched again.
		/// </summary>
		private void LoadFile()
		{
			_records = new List<ChatHistoryRecord>();
			_lastReadTime = 0;
			if (!File.Exists(FileName))
				return;

			Cache cache = null;
			try
			{
				using (var reader = new StreamReader(FileName))
					cache = new JsonReader(reader, new JsonReaderSettings()).Deserialize<Cache>();
			}
			catch (Exception)
			{
			}

			ChatHistoryResetReason? reason = null;
			Guid guid;
			if (cache == null || cache.Records == null)
				reason = ChatHistoryResetReason.CHAT_HISTORY_IS_NULL;
			else if (cache.Records.Count > 0 && string.IsNullOrEmpty(cache.Records[0].Id))
				reason = ChatHistoryResetReason.LAST_MSG_ID_IS_EMPTY;
			else if (cache.Records.Count > 0 && !Guid.TryParse(cache.Records[0].Id, out guid))
				reason = ChatHistoryResetReason.LAST_MSG_ID_IS_NOT_GUID_FORMAT;

			if (reason.HasValue)
			{
				Debug.LogWarning("[Chat] " + GetChatType + " history reset: " + reason.Value);
				DeleteFile(FileName);
				return;
			}

			_records = cache.Records;
			_lastReadTime = cache.LastReadTime;
		}

		private void SaveFile()
		{
			try
			{
				using (var writer = new StreamWriter(FileName))
					new JsonWriter(writer, new JsonWriterSettings()).Write(new Cache { LastReadTime = _lastReadTime, Records = _records });
			}
			catch (Exception e)
			{
				Debug.LogWarning("[Chat] can't save " + FileName + ": " + e.Message);
			}
		}
	}

	public class ClanChat : Chat
	{
		private const string Kind = "clan";

		private readonly long _entryTime;

		/// <summary>
		/// entryTime: when the player joined the clan (ms since 1970-01-01); older messages are not
		/// shown.
		/// </summary>
		public ClanChat(ClanChannel channel, long entryTime) : base(channel, ChatType.Clan, Kind)
		{
			_entryTime = entryTime;
		}

		protected override bool Accepts(ChatHistoryRecord record)
		{
			return record.Time >= _entryTime;
		}

		/// <summary>Removes the kept history of a clan's chat.</summary>
		public static void Clean(long clanId)
		{
			DeleteHistory(Kind, clanId.ToString());
		}
	}

	public class SquadChat : Chat
	{
		private const string Kind = "squad";

		public SquadChat(SquadChannel channel) : base(channel, ChatType.Squad, Kind)
		{
		}

		public static void Clean(string squadId)
		{
			DeleteHistory(Kind, squadId);
		}
	}

	public class DuelChat : Chat
	{
		private const string Kind = "duel";

		public DuelChat(DuelChannel channel) : base(channel, ChatType.Duel, Kind)
		{
		}

		public static void Clean(string duelId)
		{
			DeleteHistory(Kind, duelId);
		}
	}
}
