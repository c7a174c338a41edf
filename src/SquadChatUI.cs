using Game.Core;

/// <summary>
/// The squad lobby's chat panel: the chat panel serving the squad chat.
/// </summary>
public class SquadChatUI : ChatUI
{
	protected new void Awake()
	{
		_currentChatType = ChatType.Squad;
	}
}
