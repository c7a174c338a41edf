/*
 * Byte event codes for matchmaking join and leave, room redirect, procedure calls and player count
 * changes.
 */
namespace Game.Network
{
	public enum WWREventCodes : byte
    {
        JoinMatchmaking = 255,
        LeaveMatchmaking = 254,
        RedirectToRoom = 103,
        OnProcedureCalled = 104,
        OnMatchingPlayersCountChanged = 105
    }
}
