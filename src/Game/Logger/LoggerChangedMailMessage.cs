/*
 * Immediate-notification mail that MatchLogger posts after its static info changes, carrying the
 * new match info, which is null after Clear.
 */
namespace Game.Logger
{
    using Game.Mail;

    public class LoggerChangedMailMessage : MailMessage
    {
        public LoggerChangedMailMessage(IMatchInfo matchInfo)
            :base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId<LoggerChangedMailMessage>())
        {
            MatchInfo = matchInfo;
        }

        public IMatchInfo MatchInfo { get; private set; }
    }
}
