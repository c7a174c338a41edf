/*
 * Tile visibility rules. HIDE_NEVER is an alias of SHOW_ALWAYS, so both are zero.
 */
namespace Game.Inbox.UI
{
	public enum TileShowRule
	{
		SHOW_ALWAYS,
		HIDE_NEVER = SHOW_ALWAYS,
		HIDE_ALWAYS
	}
}
