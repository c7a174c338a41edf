/*
 * Base Unity component for a chat panel that mirrors one chat, picked by _currentChatType, into
 * row data for a scrollable list. While enabled it listens on the mail messenger for chat events.
 * Added or removed messages edit _data in place, send start and finish toggle the send button, and
 * a finished chat or a screen change hides the panel. Rows start with placeholder names. Player
 * profiles are then requested asynchronously and the names patched in when they arrive; each
 * pending request's Holder is kept so Clear can release it. Every change to _data ends by invoking
 * _onDataUpdated, and subclasses drive the show and hide animations.
 */
using UnityEngine;
using Game.Core;
using UnityEngine.UI;
using Game.Mail;
using System.Collections.Generic;

public class BaseChatUI : MonoBehaviour , IMailSubscriber<ChatFinished>, IMailSubscriber<ChatMessagesSendLaunched>, IMailSubscriber<ChatMessagesSendFinished>, IMailSubscriber<ChatMessageAdded>, IMailSubscriber<ChatMessageRemoved>, IMailSubscriber<ScreenChangedMessage>
{
	/// <summary>
	/// Placeholder shown as the sender name and as system text until the needed profile has been
	/// received.
	/// </summary>
	private const string unknownName = "...";

	[SerializeField]
	protected DynamicScrollableList _messageList;
	[SerializeField]
	protected InputField _inputField;
	[SerializeField]
	protected Button _sendButton;
	[SerializeField]
	protected RectTransform _chatPanel;

	/// <summary>
	/// Tells the list view that _data changed; it is invoked without a null check, so it must be
	/// assigned (ChatUI does it in RegisterDataUpdatedCallback) before any rows change.
	/// </summary>
	protected System.Action _onDataUpdated;

	/// <summary>
	/// Row data in display order: after a reload, entry i holds message i of the current chat.
	/// </summary>
	protected List<ChatMessageListItemData> _data = new List<ChatMessageListItemData>();
	/// <summary>
	/// Holders of profile requests still in flight; a holder is removed when its profiles arrive
	/// and released by Clear.
	/// </summary>
	protected HashSet<Holder> _holders = new HashSet<Holder>();
	protected ChatType _currentChatType;

	/// <summary>
	/// One send holder per chat, overwritten by each send and set to null when that send's success
	/// or failure callback runs.
	/// </summary>
	protected Dictionary<IChat, Holder> _sentMessageHolders = new Dictionary<IChat, Holder>();

	/// <summary>
	/// Follows activeInHierarchy, so it stays true during the hide animation and turns false only
	/// once OnHideCompleted deactivates the object.
	/// </summary>
	public bool isOpen
	{
		get { return gameObject.activeInHierarchy; }
	}

	/// <summary>
	/// Subscriptions follow the enable state, so no chat events are handled while the panel object
	/// is inactive.
	/// </summary>
	protected virtual void OnEnable()
	{
		MailMessenger.Subscribe<ChatFinished>(this);
		MailMessenger.Subscribe<ChatMessagesSendLaunched>(this);
		MailMessenger.Subscribe<ChatMessagesSendFinished>(this);
		MailMessenger.Subscribe<ChatMessageAdded>(this);
		MailMessenger.Subscribe<ChatMessageRemoved>(this);
		MailMessenger.Subscribe<ScreenChangedMessage>(this);
	}

	protected virtual void OnDisable()
	{
		MailMessenger.Unsubscribe<ChatFinished>(this);
		MailMessenger.Unsubscribe<ChatMessagesSendLaunched>(this);
		MailMessenger.Unsubscribe<ChatMessagesSendFinished>(this);
		MailMessenger.Unsubscribe<ChatMessageAdded>(this);
		MailMessenger.Unsubscribe<ChatMessageRemoved>(this);
		MailMessenger.Unsubscribe<ScreenChangedMessage>(this);
	}

	protected virtual void OnDestroy()
	{
		_messageList = null;
		_inputField = null;
		_sendButton = null;
		_chatPanel = null;
		// Only holders whose send has not yet called back are still non-null here and get
		// released.
		foreach (KeyValuePair<IChat, Holder> entry in _sentMessageHolders)
		{
			if (entry.Value != null)
			{
				entry.Value.Release();
			}
		}
		_sentMessageHolders.Clear();
	}

	/// <summary>
	/// The send button is synced to whether the current chat is still sending; if no chat matches
	/// the type, it keeps its old state.
	/// </summary>
	public virtual void Show(RawImage backgroundTexture)
	{
		gameObject.SetActive(true);
		_chatPanel.gameObject.SetActive(true);

		ShowWithAnimation();

		if (_currentChat != null)
			_sendButton.interactable = !_currentChat.MessagesSending;

		Refresh();
	}

	/// <summary>
	/// Rows and pending profile requests are dropped before the animation starts; the object stays
	/// active until OnHideCompleted.
	/// </summary>
	public virtual void Hide()
	{
		Clear();

		HideWithAnimation();
	}

	public virtual void OnShowCompleted()
	{
		MailMessenger.AddMessageToInbox(new ChatUIOpenedMessage(true, _chatPanel.rect.size.x));
	}

	public virtual void OnHideCompleted()
	{
		gameObject.SetActive(false);

		MailMessenger.AddMessageToInbox(new ChatUIOpenedMessage(false, 0));
	}

	/// <summary>
	/// Default does nothing, so a subclass has to call OnShowCompleted (and OnHideCompleted on
	/// hide) itself.
	/// </summary>
	protected virtual void ShowWithAnimation()
	{

	}

	protected virtual void HideWithAnimation()
	{
	}

	/// <summary>
	/// Empty input or a disabled button (a send already running) is ignored. The input is cleared
	/// only in OnMessageSendSuccess, so failed text stays editable.
	/// </summary>
	public void SendMessage()
	{
		if (string.IsNullOrEmpty(_inputField.text) || !_sendButton.interactable)
			return;

		Holder holder = null;
		_currentChat.SendMessage(_inputField.text, OnMessageSendSuccess, OnMessageSendFailure, ref holder);
		if (holder != null)
			_sentMessageHolders[_currentChat] = holder;
	}

	public void MailReceived(ChatFinished message)
	{
		if (message.Chat != _currentChatType)
			return;

		if (isOpen)
		{
			Hide();
		}
	}

	/// <summary>
	/// Any screen change closes an open panel, whatever chat it shows.
	/// </summary>
	public virtual void MailReceived(ScreenChangedMessage message)
	{
		if (isOpen)
		{
			Hide();
		}
	}

	public void MailReceived(ChatMessagesSendLaunched message)
	{
		if (message.Chat != _currentChatType)
			return;

		_sendButton.interactable = false;
	}

	public void MailReceived(ChatMessagesSendFinished message)
	{
		if (message.Chat != _currentChatType)
			return;

		_sendButton.interactable = true;
	}

	/// <summary>
	/// Ignored while closed, because Show rebuilds all rows from the chat anyway.
	/// </summary>
	public virtual void MailReceived(ChatMessageAdded message)
	{
		if (!isOpen || message.Chat != _currentChatType)
			return;

		ChatHistoryRecord record = message.Message;
		// A set removes duplicate ids before a single profile request is made.
		HashSet<string> updatedIDs = new HashSet<string>(GetPlayerIds(record));
		AddItemToMessageList(message.Position, record);

		if (updatedIDs.Count > 0)
		{
			Holder holder = null;
			ApplicationContext.ProfileManager.GetPlayerProfiles(
				new List<string>(updatedIDs),
				OnPlayerProfilesReceived,
				null,
				ref holder,
				false);

			if (holder != null)
				_holders.Add(holder);
		}

		_currentChat.MarkAllAsRead();

		_onDataUpdated();

		// Shifts the view by one element when the insert lands at or before the current data
		// position and that position is above 0; for example, an insert at 2 while viewing from 5
		// scrolls, an insert at 6 does not.
		if (message.Position <= _messageList.CurrentDataPosition() && _messageList.CurrentDataPosition() > 0)
		{
			_messageList.ScrollElements(1);
		}
	}

	public void MailReceived(ChatMessageRemoved message)
	{
		if (!isOpen || message.Chat != _currentChatType)
			return;

		// Drops the final row of _data; the event's message is not read.
		RemoveLastItemFromMessageList();
		_onDataUpdated();
	}

	/// <summary>
	/// Runs for any chat; the input is cleared only if that chat is still the one shown.
	/// </summary>
	private void OnMessageSendSuccess(IChat chat)
	{
		_sentMessageHolders[chat] = null;

		if (chat != this._currentChat)
			return;

		_inputField.text = string.Empty;
	}

	private void OnMessageSendFailure(IChat chat)
	{
		_sentMessageHolders[chat] = null;

		if (chat != this._currentChat)
			return;
		GameUI.ErrorPopup.Create(string.Empty, string.Format(Game.Localization.Localization.GetText("clan/chat_error_no_connect"), new object[0]));
	}

	/// <summary>
	/// Each profile is patched across all rows, and UpdateItems notifies the view once per profile
	/// before the final notify here.
	/// </summary>
	protected void OnPlayerProfilesReceived(Holder holder, Dictionary<string, BattleMechs.Client.Api.V1.Clans.PlayerProfile> profiles)
	{
		_holders.Remove(holder);
		foreach (BattleMechs.Client.Api.V1.Clans.PlayerProfile profile in profiles.Values)
		{
			UpdateItems(profile);
		}
		_onDataUpdated();
	}

	/// <summary>
	/// Releases every pending profile request through a copied list, then empties the set.
	/// </summary>
	protected void Clear()
	{
		ClearMessageList();
		_messageList.Clear(true);
		List<Holder> holders = new List<Holder>(_holders);
		for (int i = 0; i < holders.Count; i++)
		{
			holders[i].Release();
		}
		_holders.Clear();
	}

	protected virtual void Refresh()
	{
		Clear();
		ReloadMessageList();
	}

	protected void ClearMessageList()
	{
		_data.Clear();
	}

	/// <summary>
	/// Appends a slot, shifts the data of slots from position onward one place right, then puts the
	/// new data at position; items keep their index. With rows A,B,C and position 1: slot 3 gets C,
	/// slot 2 gets B, slot 1 gets the new data, giving A,new,B,C.
	/// </summary>
	protected void AddItemToMessageList(int position, ChatHistoryRecord message)
	{
		var newItem = new ChatMessageListItemData { index = _data.Count };
		_data.Add(newItem);

		for (int i = _data.Count - 1; i > position; i--)
		{
			_data[i].data = _data[i - 1].data;
		}

		// SysTextInvalidated starts true so the element resolves the localized text on its first
		// draw.
		var data = new ChatMessageListItemData.Data
		{
			Id = message.Id,
			Time = message.Time,
			Text = message.Text,
			TextKey = message.TextKey,
			Args = message.Args,
			PlayerProfileId = message.ProfileId,
			PlayerName = unknownName,
			System = message.System,
			ByAdmin = message.ByAdmin,
			ResolvedArgs = null,
			SysTextInvalidated = true,
			SysText = unknownName
		};

		// ResolvedArgs gets one entry per arg at the same index; a null entry keeps the element on
		// the placeholder text until UpdateItem fills it.
		if (message.System && message.Args != null && message.Args.Count > 0)
		{
			data.ResolvedArgs = new List<string>();
			data.ResolvedArgs.Add(string.IsNullOrEmpty(message.Args[0]) ? message.Args[0] : null);
			for (int i = 1; i < message.Args.Count; i++)
			{
				data.ResolvedArgs.Add(message.Args[i]);
			}
		}

		_data[position].data = data;
	}

	protected void RemoveLastItemFromMessageList()
	{
		_data.RemoveAt(_data.Count - 1);
	}

	protected void ReloadMessageList()
	{
		// Returns when the chat type maps to no chat, leaving _data as it is.
		if (_currentChat == null)
			return;

		ClearMessageList();

		List<ChatHistoryRecord> messages = _currentChat.Messages;
		// Ids are gathered across all messages so one profile request covers the whole history.
		var playerIDs = new HashSet<string>();
		for (int i = 0; i < messages.Count; i++)
		{
			var message = messages[i];
			GetPlayerIds(message).ForEach((id) =>
			{
				if (!string.IsNullOrEmpty(id))
				{
					playerIDs.Add(id);
				}
			});

			AddItemToMessageList(i, message);
		}

		if (playerIDs.Count > 0)
		{
			Holder holder = null;
			ApplicationContext.ProfileManager.GetPlayerProfiles(
				new List<string>(playerIDs),
				OnPlayerProfilesReceived,
				null,
				ref holder,
				false);

			if (holder != null)
				_holders.Add(holder);
		}

		_currentChat.MarkAllAsRead();

		_onDataUpdated();
	}

	private void UpdateItems(BattleMechs.Client.Api.V1.Clans.PlayerProfile profile)
	{
		for (int i = 0; i < _data.Count; i++)
		{
			ChatMessageListItemData.Data data = _data[i].data;
			UpdateItem(data, profile);
		}
		_onDataUpdated();
	}

	/// <summary>
	/// System rows get the name in every ResolvedArgs slot whose arg equals the player id, and are
	/// re-invalidated so the element re-formats; other rows match on PlayerProfileId.
	/// </summary>
	private void UpdateItem(ChatMessageListItemData.Data data, BattleMechs.Client.Api.V1.Clans.PlayerProfile profile)
	{
		BattleMechs.Client.Api.V1.Players.Player player = profile.Player;
		if (data.System)
		{
			if (data.Args != null)
			{
				for (int i = 0; i < data.Args.Count; i++)
				{
					if (data.Args[i] == player.Id)
					{
						data.ResolvedArgs[i] = player.Name;
						data.SysTextInvalidated = true;
					}
				}
			}
		}
		else
		{
			if (data.PlayerProfileId == player.Id)
			{
				data.PlayerName = player.Name;
			}
		}
	}

	private List<string> GetPlayerIds(ChatHistoryRecord record)
	{
		var result = new List<string>();
		// For system messages only the first arg is treated as a player id, and only when
		// non-empty.
		if (record.System)
		{
			if (record.Args != null && record.Args.Count > 0 && !string.IsNullOrEmpty(record.Args[0]))
			{
				result.Add(record.Args[0]);
			}
		}
		else
		{
			result.Add(record.ProfileId);
		}

		return result;
	}

	/// <summary>
	/// Resolved on each access from the chat manager; types other than Clan, Squad and Duel give
	/// null.
	/// </summary>
	protected IChat _currentChat
	{
		get
		{
			switch (_currentChatType)
			{
				case ChatType.Clan:
					return MenuContext.ChatManager.ClanChat;
				case ChatType.Squad:
					return MenuContext.ChatManager.SquadChat;
				case ChatType.Duel:
					return MenuContext.ChatManager.DuelChat;
				default:
					return null;
			}
		}
	}
}
