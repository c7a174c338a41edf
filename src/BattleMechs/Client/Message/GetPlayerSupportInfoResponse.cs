/*
 * Protobuf response carrying one PlayerSupportInfo at tag 1, the same type LoginErrorMessage
 * embeds.
 */
using BattleMechs.Client.Api.V1.Support;
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class GetPlayerSupportInfoResponse
    {
        [ProtoMember(1)]
        public PlayerSupportInfo Info;
    }
}
