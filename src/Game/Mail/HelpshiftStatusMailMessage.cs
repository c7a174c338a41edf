/*
 * Immutable mail message pairing a HelpshiftStatus value with a raw string payload, both set once
 * by the constructor. Data holds whatever text the sender passed, such as JSON or a count in
 * decimal form.
 */
namespace Game.Mail
{
    public class HelpshiftStatusMailMessage : MailMessage
    {
        public enum HelpshiftStatus
        {
            SessionStarted,
            SessionEnded,
            ConversationStarted,
            UserReplied,
            TaskCompleted,
            ReceivedAnswer
        }

        public string Data { get; private set; }
        public HelpshiftStatus Status { get; private set; }

        public HelpshiftStatusMailMessage(HelpshiftStatus status, string data)
        {
            Data = data;
            Status = status;
        }
    }
}
