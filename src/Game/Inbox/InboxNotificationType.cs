/*
 * Holds the string names used as record Type values and maps the API enum onto them, so V1 and V2
 * records are compared by the same strings.
 */
using BattleMechs.Client.Api.V1;

namespace Game.Inbox
{
    public static class InboxNotificationType
    {
        public const string News = "NEWS";
        public const string Readed = "MESSAGE_READED";
        public const string Removed = "MESSAGE_REMOVED";
        public const string ClientReset = "CLIENT_RESET";
        public const string BirthDay = "BIRTH_DAY";
        public const string Festival = "FESTIVAL";
        public const string ReloadLightInfo = "RELOAD_LIGHT_INFO";
        public const string Retargeting = "REWARD_FOR_OFFLINE";

        public static string ToString(NotificationType type)
        {
            switch (type)
            {
                case NotificationType.NEWS:
                    return InboxNotificationType.News;
                case NotificationType.Readed:
                    return InboxNotificationType.Readed;
                case NotificationType.Removed:
                    return InboxNotificationType.Removed;
                case NotificationType.PlayerCleared:
                    return InboxNotificationType.ClientReset;
                case NotificationType.BirthDay:
                    return InboxNotificationType.BirthDay;
                case NotificationType.Festival:
                    return InboxNotificationType.Festival;
                default:
                    // An enum value without a mapping falls back to its member name, which matches
                    // a constant here only if the two are spelled the same.
                    return type.ToString();
            }
        }
    }
}
