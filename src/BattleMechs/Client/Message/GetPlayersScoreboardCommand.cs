/*
 * Protobuf command carrying a List of profile ids at tag 1.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class GetPlayersScoreboardCommand
    {
        [ProtoMember(1)]
        public List<string> ProfilesIds { get; set; }
    }
}
