/*
 * Enumerates the chat channels: clan, squad and duel.
 */
namespace Game.Core
{
	public enum ChatType
	{
		Clan,
		Squad,
		Duel
	}
}
