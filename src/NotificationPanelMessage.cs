using Game.Mail;

public class NotificationPanelMessage : MailMessage
{
    public NotificationPanelMessage(string text)
        : base(StorageType.IMMEDIATE_NOTIFICATION, null)
    {
        Text = text;
    }

    public string Text { get; protected set; }
}
