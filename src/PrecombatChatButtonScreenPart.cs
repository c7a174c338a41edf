using Game.Core;
using GameUI;
using UnityEngine;

/// <summary>
/// Chat button of the pre-combat screens (squad, duel): it opens the chat window with the
/// pre-combat chat prefab.
/// </summary>
public class PrecombatChatButtonScreenPart : BaseUIScreenPart
{
	[SerializeField]
	private GameObject _chatPrefab;
	[SerializeField]
	private ChatUIManager _chatWindow;

	public void OpenChat()
	{
		if (_chatWindow == null)
		{
			_chatWindow = MenuContext.CoreGameUI.UIRoot.ScreensManager.chatUiManager;
		}
		_chatWindow.Open(_chatPrefab);
	}
}
