/*
 * Assigns a role, by role ID, to one clan participant, by participant ID, as protobuf.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class AssignRoleToClanParticipantCommand
    {
        [ProtoMember(1)]
        public string ParticipantId { get; set; }
        [ProtoMember(2)]
        public string ParticipantRoleId { get; set; }
    }
}
