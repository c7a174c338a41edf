/*
 * Requests badge counts as a protobuf message. It sends the last sync times for clans and for
 * general modification, and a list of viewed quest modification times.
 */
using ProtoBuf;
using System.Collections.Generic;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class BadgeRequestMessage
    {
        [ProtoMember(1)]
        public long clansLastSync;
        [ProtoMember(2)]
        public long lastModificationTime;
        [ProtoMember(3)]
        public List<IdWithLong> questsLastModificationViewed;

        public BadgeRequestMessage()
        {
        }

        /// <summary>
        /// Takes its arguments in the reverse of tag order (tag 2, then tag 1), so callers must not
        /// swap them. questsLastModificationViewed stays null.
        /// </summary>
        public BadgeRequestMessage(long lastModificationTime, long clansLastSync)
        {
            this.lastModificationTime = lastModificationTime;
            this.clansLastSync = clansLastSync;
        }
    }
}
