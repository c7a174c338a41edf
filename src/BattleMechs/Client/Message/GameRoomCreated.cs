using BattleMechs.Client.Api.V1.Matchmaking2;
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    /// <summary>
    /// Matchmaking notification: a game room was made for the player.
    /// </summary>
    [ProtoContract]
    public class GameRoomCreated
    {
        [ProtoMember(1)]
        public GameRoomInfo GameRoom { get; set; }
    }
}
