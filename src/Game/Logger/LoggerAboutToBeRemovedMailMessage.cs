/*
 * Immediate-notification mail that MatchLogger posts with the outgoing match info, which may be
 * null, before destroying the old logger's game object.
 */
namespace Game.Logger
{
    using Game.Mail;

    public class LoggerAboutToBeRemovedMailMessage : MailMessage
    {
        public LoggerAboutToBeRemovedMailMessage(IMatchInfo matchInfo)
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId<LoggerAboutToBeRemovedMailMessage>())
        {
            MatchInfo = matchInfo;            
        }

        public IMatchInfo MatchInfo { get; private set; }
    }
}
