/*
 * Empty protobuf reply to accepting a clan invite; it has no fields.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class AcceptInviteToClanResponse
    {
    }
}
