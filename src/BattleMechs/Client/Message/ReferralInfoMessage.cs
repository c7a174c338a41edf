namespace BattleMechs.Client.Message
{
    public class ReferralInfoMessage
    {
        public bool InvitePostCount;
        public bool InvitePostReward;
        public bool InviteePlayerCount;
        public bool InviteePlayerReward;
        public Collection<Referral> Invitees;
        public bool SentInviteCount;
        public bool SentInviteReward;
    }
}
