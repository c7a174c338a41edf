/*
 * Mail message delivered as an immediate notification, carrying a notification type and an id
 * generated from its class name.
 */
using BattleMechs.Client.Api.V1;
using Game.Mail;

public class LocalClanMailMessage : MailMessage
{
    public NotificationType NotificationType { get; private set; }

    public LocalClanMailMessage(NotificationType notificationType) : base(
        StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(LocalClanMailMessage).ToString()))
    {
        NotificationType = notificationType;
    }
}
