/*
 * Keeps one clan, one squad and one duel chat alive to match the player's current clan, squad and
 * duel, and relays each chat event to the mail system as a ChatMails message. Begin checks the
 * server's chat switch; Startup subscribes to clan, squad, duel, network and hangar mail and seeds
 * the ids from current state, while Shutdown unsubscribes and resets every id. Every id change
 * goes through a Set method that finishes the old chat before building the new one. The last used
 * ids are written to PlayerPrefs so Clean can be called for a chat the player has left.
 */
using System;
using UnityEngine;
using BattleMechs.Client.Api.V1.Communication;
using Game.Core;
using Game.Mail;
using I2.Loc;

namespace Game.Core
{
	public class ChatManager : Service,
	                           IMailSubscriber<MyClanStateChanged>,
	                           IMailSubscriber<SquadInstanceChangedMessage>,
	                           IMailSubscriber<NetworkReachabilityChanged>,
	                           IMailSubscriber<HangarClientStateChanged>,
	                           IMailSubscriber<Game.Mail.DuelMailMessages.DuelInstanceChangedMessage>
	{
		/// <summary>
		/// True while Startup has run without a later Shutdown; it mirrors the server's disableChat
		/// flag.
		/// </summary>
		bool _chattingEnabled;
		ClanChat _clanChat;
		SquadChat _squadChat;
		DuelChat _duelChat;

		/// <summary>
		/// Sentinel for no clan, squad or duel; the string ids compare against its text form.
		/// </summary>
		const long Undefined = -1;

		const string LastClanIdKey = "LastClanID";
		const string LastSquadIdKey = "LastSquadID";
		const string LastDuelIdKey = "LastDuelID";

		long _clanID = Undefined;
		/// <summary>
		/// Id of the clan whose chat was last created; unlike _clanID it survives Shutdown, and it
		/// is persisted under LastClanIdKey.
		/// </summary>
		long _lastClanID = Undefined;

		string _squadID = Undefined.ToString();
		string _lastSquadID = Undefined.ToString();

		string _duelId = Undefined.ToString();
		string _lastDuelId = Undefined.ToString();

		public ChatManager()
		{
		}

		public IChat ClanChat { get { return _clanChat; } }
		public IChat SquadChat { get { return _squadChat; } }
		public IChat DuelChat { get { return _duelChat; } }

		public override void Begin()
		{
			// Attached whatever the flag says, so a later server change can still start chat; it
			// is detached only in End.
			Player.playerParamsChangedEvent += OnPlayerParamsChanged;
			// A missing params object counts as chat disabled.
			_chattingEnabled = (Player.serverCustomParamsData != null) &&
							   !Player.serverCustomParamsData.disableChat;
			if (_chattingEnabled)
			{
				Startup();
			}
		}

		public override void End()
		{
			// Shutdown runs only if Startup ran, so subscriptions are never removed without having
			// been added.
			if (_chattingEnabled)
			{
				Shutdown();
			}
			Player.playerParamsChangedEvent -= OnPlayerParamsChanged;
		}

		//NOTE: interface impls for MailSubscriber
		#region IMailSubscriber

		public void MailReceived(MyClanStateChanged message)
		{
			MyClanState state = message.NotificationType;
			OnMyClanStateChanged(state);
		}

		public void MailReceived(SquadInstanceChangedMessage message)
		{
			OnSquadStateChanged();
		}

		public void MailReceived(Game.Mail.DuelMailMessages.DuelInstanceChangedMessage message)
		{
			OnDuelStateChanged();
		}

		public void MailReceived(NetworkReachabilityChanged message)
		{
			OnNetworkReachabilityChanged(message.Reachable);
		}

		public void MailReceived(HangarClientStateChanged message)
		{
			OnHangarClientStateChanged(message.State);
		}

		#endregion

		void Startup()
		{
			MailMessenger.Subscribe<MyClanStateChanged>(this);
			MailMessenger.Subscribe<SquadInstanceChangedMessage>(this);
			MailMessenger.Subscribe<NetworkReachabilityChanged>(this);
			MailMessenger.Subscribe<HangarClientStateChanged>(this);
			MailMessenger.Subscribe<Game.Mail.DuelMailMessages.DuelInstanceChangedMessage>(this);

			// Only the clan and squad last ids are read back here; Convert.ToInt64 throws if the
			// stored text is not a number.
			_lastClanID = Convert.ToInt64(PlayerPrefs.GetString(LastClanIdKey, Undefined.ToString()));
			_lastSquadID = PlayerPrefs.GetString(LastSquadIdKey, Undefined.ToString());

			// Current state is applied directly, since the subscriptions above report only later
			// changes.
			if (MenuContext.ClanController.MyClanInstance != null)
			{
				long clanID = MenuContext.ClanController.MyClanInstance.Id;
				SetClanID(clanID);
			}

			if (SquadManager.HasActiveSquad)
			{
				string squadID = PlayerContext.SquadManager.Squad.SquadID;
				SetSquadID(squadID);
			}
			
			if (DuelManager.HasValidDuel)
			{
				string duelId = PlayerContext.DuelManager.Duel.Id;
				SetDuelId(duelId);
			}
		}

		void Shutdown()
		{
			MailMessenger.Unsubscribe<MyClanStateChanged>(this);
			MailMessenger.Unsubscribe<SquadInstanceChangedMessage>(this);
			MailMessenger.Unsubscribe<NetworkReachabilityChanged>(this);
			MailMessenger.Unsubscribe<HangarClientStateChanged>(this);
			MailMessenger.Unsubscribe<Game.Mail.DuelMailMessages.DuelInstanceChangedMessage>(this);
			// Resetting to Undefined finishes and drops each chat; the _last ids are kept for the
			// next create.
			SetClanID(Undefined);
			SetSquadID(Undefined.ToString());
			SetDuelId(Undefined.ToString());
		}

		void SetClanID(long clanID)
		{
			// The same id is a no-op, so repeated mail for an unchanged clan keeps the running
			// chat.
			if (_clanID == clanID)
			{
				return;
			}

			// The old chat is finished before _clanID moves. For example, going from 5 to 7 calls
			// RemoveClanChat, then sets _clanID to 7, then CreateClanChat builds the channel for
			// 7.
			if (_clanID != Undefined)
			{
				RemoveClanChat();
			}

			_clanID = clanID;

			if (_clanID != Undefined)
			{
				CreateClanChat();
			}
		}

		void SetSquadID(string squadID)
		{
			if (_squadID == squadID)
			{
				return;
			}

			// Null, empty and "-1" all mean no squad, and none of them creates or removes a chat.
			if (!String.IsNullOrEmpty(_squadID))
			{
				if (_squadID != Undefined.ToString())
				{
					RemoveSquadChat();
				}
			}

			_squadID = squadID;

			if (!String.IsNullOrEmpty(_squadID))
			{
				if (_squadID != Undefined.ToString())
				{
					CreateSquadChat();
				}
			}
		}

		void SetDuelId(string duelId)
		{
			if (String.Equals(_duelId, duelId))
			{
				return;
			}

			// The same no-duel rule as for squads: null, empty and "-1" create or remove nothing.
			if (!String.IsNullOrEmpty(_duelId))
			{
				if (!string.Equals(_duelId, Undefined.ToString()))
				{
					RemoveDuelChat();
				}
			}

			_duelId = duelId;

			if (!String.IsNullOrEmpty(_duelId))
			{
				if (!string.Equals(_duelId, Undefined.ToString()))
				{
					CreateDuelChat();
				}
			}
		}

		void CreateClanChat()
		{
			if (_clanChat != null)
			{
				return;
			}

			// Clean runs only when the new clan differs from the last one recorded. If the last
			// was 5 and the new is 7, ClanChat.Clean(5) runs and then 7 is recorded; rejoining 5
			// after a Shutdown cleans nothing.
			if ((_lastClanID != Undefined) && (_lastClanID != _clanID))
			{
				Game.Core.ClanChat.Clean(_lastClanID);
			}

			_lastClanID = _clanID;
			PlayerPrefs.SetString(LastClanIdKey, _lastClanID.ToString());
			// Saved at once so the id survives a restart and Startup can read it back.
			PlayerPrefs.Save();

			_clanChat = new ClanChat(new ClanChannel(_clanID),
			                         MenuContext.ClanController.ClanEntryTime);
			// Handlers are attached before Launch so that events raised while launching are
			// relayed too.
			_clanChat.OnLaunched += OnChatLaunched;
			_clanChat.OnFinished += OnChatFinished;
			_clanChat.OnMessagesSendLaunched += OnChatMessagesSendLaunched;
			_clanChat.OnMessagesSendFinished += OnChatMessagesSendFinished;
			_clanChat.OnMessagesRead += OnChatMessagesRead;
			_clanChat.OnMessageAdded += OnChatMessageAdded;
			_clanChat.OnMessageRemoved += OnChatMessageRemoved;

			_clanChat.Launch();
		}

		void RemoveClanChat()
		{
			if (_clanChat == null)
			{
				return;
			}
			// Finish runs while handlers are still attached, so events it raises still become
			// mail. Detaching afterwards keeps the dropped chat from posting more.
			_clanChat.Finish();
			_clanChat.OnLaunched -= OnChatLaunched;
			_clanChat.OnFinished -= OnChatFinished;
			_clanChat.OnMessagesSendLaunched -= OnChatMessagesSendLaunched;
			_clanChat.OnMessagesSendFinished -= OnChatMessagesSendFinished;
			_clanChat.OnMessagesRead -= OnChatMessagesRead;
			_clanChat.OnMessageAdded -= OnChatMessageAdded;
			_clanChat.OnMessageRemoved -= OnChatMessageRemoved;

			_clanChat = null;
		}

		void CreateSquadChat()
		{
			if (_squadChat != null)
			{
				return;
			}

			if ((_lastSquadID != Undefined.ToString()) && (_lastSquadID != _squadID))
			{
				Game.Core.SquadChat.Clean(_lastSquadID);
			}

			_lastSquadID = _squadID;
			PlayerPrefs.SetString(LastSquadIdKey, _lastSquadID);
			PlayerPrefs.Save();

			_squadChat = new SquadChat(new SquadChannel(_squadID));
			_squadChat.OnLaunched += OnChatLaunched;
			_squadChat.OnFinished += OnChatFinished;
			_squadChat.OnMessagesSendLaunched += OnChatMessagesSendLaunched;
			_squadChat.OnMessagesSendFinished += OnChatMessagesSendFinished;
			_squadChat.OnMessagesRead += OnChatMessagesRead;
			_squadChat.OnMessageAdded += OnChatMessageAdded;
			_squadChat.OnMessageRemoved += OnChatMessageRemoved;

			_squadChat.Launch();
		}

		void RemoveSquadChat()
		{
			if (_squadChat == null)
			{
				return;
			}
			_squadChat.Finish();
			_squadChat.OnLaunched -= OnChatLaunched;
			_squadChat.OnFinished -= OnChatFinished;
			_squadChat.OnMessagesSendLaunched -= OnChatMessagesSendLaunched;
			_squadChat.OnMessagesSendFinished -= OnChatMessagesSendFinished;
			_squadChat.OnMessagesRead -= OnChatMessagesRead;
			_squadChat.OnMessageAdded -= OnChatMessageAdded;
			_squadChat.OnMessageRemoved -= OnChatMessageRemoved;

			_squadChat = null;
		}

		void CreateDuelChat()
		{
			if (_duelChat != null)
			{
				return;
			}

			// _lastDuelId is not read from PlayerPrefs in Startup, so after a restart it starts as
			// "-1" and no Clean runs for the first duel.
			if ((_lastDuelId != Undefined.ToString()) && (_lastDuelId != _duelId))
			{
				Game.Core.DuelChat.Clean(_lastDuelId);
			}

			_lastDuelId = _duelId;
			PlayerPrefs.SetString(LastDuelIdKey, _lastDuelId);
			PlayerPrefs.Save();

			_duelChat = new DuelChat(new DuelChannel(_duelId));
			_duelChat.OnLaunched += OnChatLaunched;
			_duelChat.OnFinished += OnChatFinished;
			_duelChat.OnMessagesSendLaunched += OnChatMessagesSendLaunched;
			_duelChat.OnMessagesSendFinished += OnChatMessagesSendFinished;
			_duelChat.OnMessagesRead += OnChatMessagesRead;
			_duelChat.OnMessageAdded += OnChatMessageAdded;
			_duelChat.OnMessageRemoved += OnChatMessageRemoved;

			_duelChat.Launch();
		}

		void RemoveDuelChat()
		{
			if (_duelChat == null)
			{
				return;
			}

			UnityEngine.Debug.Log("[ChatManager] duel chat removing...");

			_duelChat.Finish();
			_duelChat.OnLaunched -= OnChatLaunched;
			_duelChat.OnFinished -= OnChatFinished;
			_duelChat.OnMessagesSendLaunched -= OnChatMessagesSendLaunched;
			_duelChat.OnMessagesSendFinished -= OnChatMessagesSendFinished;
			_duelChat.OnMessagesRead -= OnChatMessagesRead;
			_duelChat.OnMessageAdded -= OnChatMessageAdded;
			_duelChat.OnMessageRemoved -= OnChatMessageRemoved;

			_duelChat = null;
		}

		/// <summary>
		/// Asks each existing chat to reload its history; chats that were never created are
		/// skipped.
		/// </summary>
		void LoadChatHistories()
		{
			if (_clanChat != null)
			{
				_clanChat.LoadHistory();
			}

			if (_squadChat != null)
			{
				_squadChat.LoadHistory();
			}

			if (_duelChat != null)
			{
				_duelChat.LoadHistory();
			}
		}

		void OnMyClanStateChanged(MyClanState myClanState)
		{
			long clanID = Undefined;
			// Any state other than GotClan, or a missing controller or clan instance, closes the
			// clan chat.
			if ((myClanState == MyClanState.GotClan) &&
				(MenuContext.ClanController != null) &&
				(MenuContext.ClanController.MyClanInstance != null))
			{
				clanID = MenuContext.ClanController.MyClanInstance.Id;
			}
			SetClanID(clanID);
		}

		void OnSquadStateChanged()
		{
			// A missing manager or squad maps to "-1", which closes the squad chat.
			string squadID = ((PlayerContext.SquadManager != null) && (PlayerContext.SquadManager.Squad != null))
				? PlayerContext.SquadManager.Squad.SquadID
				: Undefined.ToString();
			SetSquadID(squadID);
		}

		void OnDuelStateChanged()
		{
			string duelId = DuelManager.HasValidDuel
				? PlayerContext.DuelManager.Duel.Id
				: Undefined.ToString();
			SetDuelId(duelId);
		}

		/// <summary>
		/// Each OnChat handler wraps the chat event in the matching ChatMails message, tagged with
		/// the chat's type so subscribers can tell clan, squad and duel apart.
		/// </summary>
		void OnChatLaunched(Chat chat)
		{
			MailMessenger.AddMessageToInbox(new ChatLaunched(chat.GetChatType));
		}

		void OnChatFinished(Chat chat)
		{
			MailMessenger.AddMessageToInbox(new ChatFinished(chat.GetChatType));
		}

		void OnChatMessagesSendLaunched(Chat chat)
		{
			MailMessenger.AddMessageToInbox(new ChatMessagesSendLaunched(chat.GetChatType));
		}

		void OnChatMessagesSendFinished(Chat chat)
		{
			MailMessenger.AddMessageToInbox(new ChatMessagesSendFinished(chat.GetChatType));
		}

		void OnChatMessagesRead(Chat chat)
		{
			MailMessenger.AddMessageToInbox(new ChatMessagesRead(chat.GetChatType));
		}

		void OnChatMessageAdded(Chat chat, ChatHistoryRecord message, int position)
		{
			MailMessenger.AddMessageToInbox(new ChatMessageAdded(chat.GetChatType, message, position));
		}

		void OnChatMessageRemoved(Chat chat, ChatHistoryRecord message)
		{
			MailMessenger.AddMessageToInbox(new ChatMessageRemoved(chat.GetChatType, message));
		}

		void OnPlayerParamsChanged()
		{
			bool chattingEnabled = !Player.serverCustomParamsData.disableChat;
			// Only a real change of the flag starts or stops chat, so repeated param updates do
			// not subscribe twice.
			if (_chattingEnabled != chattingEnabled)
			{
				_chattingEnabled = chattingEnabled;

				if (_chattingEnabled)
				{
					Startup();
				}
				else
				{
					Shutdown();
				}
			}
		}

		void OnNetworkReachabilityChanged(bool reachable)
		{
			// History is reloaded when the network becomes reachable. Becoming unreachable
			// triggers nothing here.
			if (reachable)
			{
				LoadChatHistories();
			}
		}

		void OnHangarClientStateChanged(HangarClientState state)
		{
			// Other hangar states are ignored; READY reloads histories just as regained
			// reachability does.
			if (state == HangarClientState.READY)
			{
				LoadChatHistories();
			}
		}
	}
}
