/*
 * Protobuf pair of a string id and a long value at tags 1 and 2; used for quest view times, shards
 * and festival money.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class IdWithLong
    {
        [ProtoMember(1)]
        public string id;
        [ProtoMember(2)]
        public long value;
    }
}
