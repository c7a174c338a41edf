/*
 * Protobuf command to search players with a query within a window; two independent flags choose
 * matching by name, by tag, or both.
 */
using BattleMechs.Client.Api;
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class SearchPlayersCommand
    {
        [ProtoMember(1)]
        public Window Window { get; set; }
        [ProtoMember(2)]
        public string Query { get; set; }
        [ProtoMember(3)]
        public bool ByName { get; set; }
        [ProtoMember(4)]
        public bool ByTag { get; set; }
    }
}
