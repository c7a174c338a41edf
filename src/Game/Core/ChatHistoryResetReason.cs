/*
 * Enumerates reasons for a chat history reset, each named for the check that failed.
 */
namespace Game.Core
{
	public enum ChatHistoryResetReason
	{
		LAST_MSG_ID_IS_EMPTY,
		LAST_MSG_ID_IS_NOT_GUID_FORMAT,
		CHAT_HISTORY_IS_NULL
	}
}
