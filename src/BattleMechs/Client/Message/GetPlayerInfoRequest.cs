/*
 * Protobuf request carrying a List of player ids at tag 1, one entry per player.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class GetPlayerInfoRequest
    {
        [ProtoMember(1)]
        public List<string> Ids { get; set; }
    }
}
