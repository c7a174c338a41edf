/*
 * Byte parameter codes for the room, team, location and node, and for server addresses by
 * transport.
 */
namespace Game.Network
{
	public enum WWRParamCodes : byte
    {
        LocationName = 102,
        TeamId = 101,
        RoomName = 100,
        TcpAddress = 99,
        UdpAddress = 98,
        WebSocketAddress = 97,
        Address = 230,
        NodeId = 219
    }
}
