/*
 * Hands clan ownership to the player given by NewOwnerId, as protobuf.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class ChangeClanOwnerCommand
    {
        [ProtoMember(1)]
        public string NewOwnerId { get; set; }
    }
}
