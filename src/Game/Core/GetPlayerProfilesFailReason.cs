/*
 * Failure reasons for fetching player profiles: a null id list or a null id.
 */
namespace Game.Core
{
	public enum GetPlayerProfilesFailReason
	{
		PLAYER_IDS_LIST_IS_NULL,
		PLAYER_ID_IS_NULL
	}
}
