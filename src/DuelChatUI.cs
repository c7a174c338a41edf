using Game.Core;

/// <summary>
/// The duel lobby's chat panel: the chat panel serving the duel chat.
/// </summary>
public class DuelChatUI : ChatUI
{
	protected new void Awake()
	{
		_currentChatType = ChatType.Duel;
	}
}
