/*
 * One social subscription: id, identity type, create time, disable flag.
 */
namespace BattleMechs.Client.Message
{
    public class SocialSubscriptionMessage
    {
        public string createTime;
        public bool disable;
        public string id;
        public string identityType;
    }
}
