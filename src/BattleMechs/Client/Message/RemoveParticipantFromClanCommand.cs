/*
 * Protobuf command naming one participant id at tag 1.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class RemoveParticipantFromClanCommand
    {
        [ProtoMember(1)]
        public string ParticipantId { get; set; }
    }
}
