/*
 * Protobuf response holding a collection of player view profiles.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class ViewInfoResponse
    {
        [ProtoMember(1)]
        public Collection<PlayerViewMessage> profiles;
    }
}
