namespace BattleMechs.Client.Message
{
    public class Referral
    {
        public bool Influence;
        public ClanProfileWrapper Invitee;
        public double RegisterTime;
        public string SocialId;
        public string Store;
    }
}
