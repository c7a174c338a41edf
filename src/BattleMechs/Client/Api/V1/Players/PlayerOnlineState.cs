/*
 * Offline is 0, the default, so an unset state reads as Offline.
 */
namespace BattleMechs.Client.Api.V1.Players
{
	public enum PlayerOnlineState
	{
		Offline,
		Online,
	}
}
