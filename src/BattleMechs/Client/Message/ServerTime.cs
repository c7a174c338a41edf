/*
 * Protobuf message carrying the server time as one millisecond count.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class ServerTime
    {
        [ProtoMember(1)]
        public long ServerTimeMillis;
    }
}
