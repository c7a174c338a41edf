/*
 * Protobuf referral summary: the invitees as Referral entries at tag 5, surrounded by six bool
 * fields at tags 1 to 4, 6 and 7, one count and one reward field each for invite posts, invitee
 * players and sent invites.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class ReferralInfoMessage
    {
        [ProtoMember(1)]
        public bool InvitePostCount;
        [ProtoMember(2)]
        public bool InvitePostReward;
        [ProtoMember(3)]
        public bool InviteePlayerCount;
        [ProtoMember(4)]
        public bool InviteePlayerReward;
        [ProtoMember(5)]
        public Collection<Referral> Invitees;
        [ProtoMember(6)]
        public bool SentInviteCount;
        [ProtoMember(7)]
        public bool SentInviteReward;
    }
}
