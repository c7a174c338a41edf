/*
 * Returns the clan, lab and quest badge counts and the latest quest modification time, as
 * protobuf.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class BadgeResponseMessage
    {
        [ProtoMember(1)]
        public int clanBadge;
        [ProtoMember(2)]
        public int labBadge;
        [ProtoMember(3)]
        public long lastQuestModificationTime;
        [ProtoMember(4)]
        public int questBadge;
    }
}
