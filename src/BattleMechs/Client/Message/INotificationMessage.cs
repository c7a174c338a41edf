using System.Collections.Generic;

namespace BattleMechs.Client.Message
{
    /// <summary>
    /// A reply that carries notifications (triggered offers) for the inbox.
    /// </summary>
    public interface INotificationMessage
    {
        List<NotificationMessage> GetNotifications();
    }
}
