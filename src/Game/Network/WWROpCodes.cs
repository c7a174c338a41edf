/*
 * Byte operation codes 101 to 106 for matchmaking, squads, procedure calls, keep-alive and
 * lock-target button usage.
 */
namespace Game.Network
{
	public enum WWROpCodes : byte
	{
		JoinMatchMaking = 101,
		AddSquadToMatchmaking = 102,
		IsSquadExists = 103,
		CallProcedure = 104,
		KeepAlive = 105,
		LockTargetButtonUsage = 106
	}
}
