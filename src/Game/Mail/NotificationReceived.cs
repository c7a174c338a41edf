using BattleMechs.Client.Api.V1;

namespace Game.Mail
{
    /// <summary>
    /// A server notification handed out as mail: its type and the decoded notification object.
    /// Kept as a long-term message until a subscriber marks it read.
    /// </summary>
    public abstract class NotificationReceived<T> : MailMessage
    {
        public T NotificationType { get; private set; }
        public object Notification { get; private set; }

        protected NotificationReceived(T type, object notification, string prefix)
            : base(StorageType.LONGTERM_NOTIFICATION, GenMessageId(prefix))
        {
            NotificationType = type;
            Notification = notification;
        }

        /// <summary>
        /// Throws if the notification is of another type.
        /// </summary>
        public N GetNotification<N>()
        {
            return (N)Notification;
        }
    }

    public class ClanNotificationReceived : NotificationReceived<NotificationType>
    {
        public ClanNotificationReceived(NotificationType type, object notification)
            : base(type, notification, typeof(ClanNotificationReceived).ToString())
        {
        }
    }

    public class SquadNotificationReceived : NotificationReceived<NotificationType>
    {
        public SquadNotificationReceived(NotificationType type, object notification)
            : base(type, notification, typeof(SquadNotificationReceived).ToString())
        {
        }
    }

    /// <summary>
    /// Duel notifications come through the channel envelopes and carry their own codes.
    /// </summary>
    public enum NotificationCode
    {
        DuelMateInviteRreceived,
        DuelOpponentInviteReceived,
        DuelChanged,
        KickedFromDuel,
        KickedFromDuelByOtherPeer
    }

    public class DuelNotificationReceived : NotificationReceived<NotificationCode>
    {
        public DuelNotificationReceived(NotificationCode type, object notification)
            : base(type, notification, typeof(DuelNotificationReceived).ToString())
        {
        }
    }

    public class MMNotificationReceived : NotificationReceived<NotificationType>
    {
        public MMNotificationReceived(NotificationType type, object notification)
            : base(type, notification, typeof(MMNotificationReceived).ToString())
        {
        }
    }
}
