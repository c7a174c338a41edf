namespace BattleMechs.Client.Message
{
    public class Identity
    {
        public string identityId;
        public string identityType;
    }
}
