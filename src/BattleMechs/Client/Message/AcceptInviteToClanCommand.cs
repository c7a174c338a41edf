/*
 * Accepts a clan's invite, sending the clan ID and a Source string as protobuf.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class AcceptInviteToClanCommand
    {
        [ProtoMember(1)]
        public long ClanId { get; set; }
        [ProtoMember(2)]
        public string Source { get; set; }
    }
}
