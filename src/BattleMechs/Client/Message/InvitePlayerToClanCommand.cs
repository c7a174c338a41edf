/*
 * Protobuf command naming the invited player's id at tag 1 and a source string at tag 2.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class InvitePlayerToClanCommand
    {
        [ProtoMember(1)]
        public string InvitedPlayerId { get; set; }
        [ProtoMember(2)]
        public string Source { get; set; }
    }
}
