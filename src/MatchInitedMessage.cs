/*
 * Defines long-term match notifications; each builds its id from the MatchMessage type name, and
 * the init message also carries the match type.
 */
using Game.Mail;
using Game.Match;

public class MatchMessage : MailMessage{
    public MatchMessage() : base(StorageType.LONGTERM_NOTIFICATION, GenMessageId(typeof(MatchMessage).ToString())){}
}

public class MatchGarageLoadedMessage : MatchMessage{}

public class MatchInitedMessage : MatchMessage
{
    public MatchInitedMessage(MatchType type) {
        Type = type;
    }

    public MatchType Type { get; private set; }
}
