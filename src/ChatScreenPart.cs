using UnityEngine;
using UnityEngine.UI;
using Game.Core;
using GameUI;
using System.Linq;
using Game.Mail;

public class ChatScreenPart : BaseUIScreenPart , IMailSubscriber<ChatLaunched>, IMailSubscriber<ChatFinished>, IMailSubscriber<ChatMessagesRead>, IMailSubscriber<ChatMessageAdded>, IMailSubscriber<ChatUIOpenedMessage>
{
	[SerializeField]
	private GameObject _hangarСhatPrefab;
	[SerializeField]
	private GameObject _precombatСhatPrefab;
	[SerializeField]
	private ChatUIManager _chatWindow;
	[SerializeField]
	private QuestListButton _clanChatButton;
	[SerializeField]
	private RectTransform _clanChatButtonRectTransform;

	/// <summary>
	/// Only these screens use the hangar chat prefab; all other screens get the precombat prefab.
	/// </summary>
	private readonly ScreensManager.Screens[] _screensForHangarTypeChat = new ScreensManager.Screens[] { ScreensManager.Screens.Garage, ScreensManager.Screens.Clan, ScreensManager.Screens.League };

	protected override void Start()
	{
		base.Start();

		if (_chatWindow == null)
		{
			_chatWindow = MenuContext.CoreGameUI.UIRoot.ScreensManager.chatUiManager;
		}
		RefreshClanChatButtonAccess();
		if (MenuContext.ChatManager.ClanChat != null)
		{
			UpdateUnreadMessagesCountView(MenuContext.ChatManager.ClanChat.UnreadMessageCount);
		}

		Player.playerLevelUpEvent += this.OnLevelUp;

		MailMessenger.Subscribe<ChatLaunched>(this);
		MailMessenger.Subscribe<ChatFinished>(this);
		MailMessenger.Subscribe<ChatMessagesRead>(this);
		MailMessenger.Subscribe<ChatMessageAdded>(this);
		MailMessenger.Subscribe<ChatUIOpenedMessage>(this);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Player.playerLevelUpEvent -= this.OnLevelUp;

		MailMessenger.Unsubscribe<ChatLaunched>(this);
		MailMessenger.Unsubscribe<ChatFinished>(this);
		MailMessenger.Unsubscribe<ChatMessagesRead>(this);
		MailMessenger.Unsubscribe<ChatMessageAdded>(this);
		MailMessenger.Unsubscribe<ChatUIOpenedMessage>(this);
	}

	protected void OnMyClanUpdated(bool myclan, bool rebuildInterface)
	{
		RefreshClanChatButtonAccess();
	}

	protected void OnLevelUp()
	{
		RefreshClanChatButtonAccess();
	}

	public override void Show(System.Action onFinallyShowed)
	{
		base.Show(onFinallyShowed);
		RefreshClanChatButtonAccess();
	}

	public void OpenChat()
	{
		GameObject prefab = _precombatСhatPrefab;
		if (_screensForHangarTypeChat.Contains(MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.ScreenType))
		{
			prefab = _hangarСhatPrefab;
		}
		_chatWindow.Open(prefab);
	}

	#region Chat callbacks
	/// <summary>
	/// The button is shown only while the clan chat exists and is launched.
	/// </summary>
	private void RefreshClanChatButtonAccess()
	{
		bool accessible = MenuContext.ChatManager != null && MenuContext.ChatManager.ClanChat != null
						&& MenuContext.ChatManager.ClanChat.IsLaunched();
		_clanChatButton.Accessible = accessible;
		_clanChatButton.gameObject.SetActive(accessible);
	}

	public void MailReceived(ChatLaunched message)
	{
		if (message.Chat == ChatType.Clan)
		{
			RefreshClanChatButtonAccess();
			UpdateUnreadMessagesCountView(MenuContext.ChatManager.ClanChat.UnreadMessageCount);
		}
	}

	public void MailReceived(ChatFinished message)
	{
		if (message.Chat == ChatType.Clan)
		{
			RefreshClanChatButtonAccess();
		}
	}

	public void MailReceived(ChatMessagesRead message)
	{
		if (message.Chat == ChatType.Clan)
		{
			this.UpdateUnreadMessagesCountView(MenuContext.ChatManager.ClanChat.UnreadMessageCount);
		}
	}

	public void MailReceived(ChatMessageAdded message)
	{
		if (message.Chat == ChatType.Clan)
		{
			this.UpdateUnreadMessagesCountView(MenuContext.ChatManager.ClanChat.UnreadMessageCount);
		}
	}

	public void MailReceived(ChatUIOpenedMessage message)
	{
		// Hides the clan chat button while any chat panel is open and shows it again when the
		// panel closes.
		_clanChatButton.gameObject.SetActive(!message.IsOpened);
	}

	protected void UpdateUnreadMessagesCountView(int unreadMessagesCount)
	{
		// The badge is updated only while the button is accessible, so counts that arrive before
		// launch are dropped; ChatLaunched pushes the current count again.
		if (_clanChatButton && _clanChatButton.Accessible)
		{
			_clanChatButton.Badge = unreadMessagesCount;
		}
	}
	#endregion

}
