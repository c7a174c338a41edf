
/*
 * A mail message with no payload, built with the IMMEDIATE_NOTIFICATION storage type.
 */
namespace Game.Mail
{
    public class MatchJoinTimeoutMessage : MailMessage
    {
        public MatchJoinTimeoutMessage() : base(StorageType.IMMEDIATE_NOTIFICATION)
        {
        }
    }
}
