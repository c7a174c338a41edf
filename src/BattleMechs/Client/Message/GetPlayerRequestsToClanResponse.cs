/*
 * Protobuf response whose only field, at tag 1, is a List of PlayerRequestToClan entries.
 */
using BattleMechs.Client.Api.V1.Clans;
using ProtoBuf;
using System.Collections.Generic;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class GetPlayerRequestsToClanResponse
    {
        [ProtoMember(1)]
        public List<PlayerRequestToClan> Requests;
    }
}
