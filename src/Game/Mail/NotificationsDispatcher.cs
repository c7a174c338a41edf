using BattleMechs.Client.Api.V1;
using Game.Core;

namespace Game.Mail
{
    /// <summary>
    /// Hands a decoded server notification to its listeners as mail: clan events as
    /// ClanNotificationReceived, squad events as SquadNotificationReceived, matchmaking events as
    /// MMNotificationReceived. Inbox types are left to the inbox, which fetches them itself.
    /// </summary>
    public class NotificationsDispatcher : Service
    {
        public void Dispatch(NotificationType type, object notification)
        {
            switch (type)
            {
                case NotificationType.SquadInviteReceived:
                case NotificationType.SQUAD_CHANGED:
                case NotificationType.KICKED_FROM_SQUAD:
                    MailMessenger.AddMessageToInbox(new SquadNotificationReceived(type, notification));
                    break;
                case NotificationType.GameRoomCreated:
                case NotificationType.KickedFromMatchmaking:
                    MailMessenger.AddMessageToInbox(new MMNotificationReceived(type, notification));
                    break;
                case NotificationType.NEWS:
                case NotificationType.Readed:
                case NotificationType.Removed:
                case NotificationType.PlayerCleared:
                case NotificationType.BirthDay:
                case NotificationType.Festival:
                case NotificationType.PLAYER_GARAGE_MESSAGE_UPDATED:
                    MailMessenger.AddMessageToInbox(new MessageAddedToInbox());
                    break;
                default:
                    MailMessenger.AddMessageToInbox(new ClanNotificationReceived(type, notification));
                    break;
            }
        }
    }
}
