/*
 * Protobuf command that accepts or rejects one requester's clan join request, tagged with a source
 * string.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class ResolveJoinToClanRequestCommand
    {
        [ProtoMember(1)]
        public bool Accepted { get; set; }
        [ProtoMember(2)]
        public string RequesterId { get; set; }
        [ProtoMember(3)]
        public string Source { get; set; }
    }
}
