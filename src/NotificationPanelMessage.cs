using Game.Mail;

public class NotificationPanelMessage : MailMessage
{
    public NotificationPanelMessage(string str)
        : base(StorageType.IMMEDIATE_NOTIFICATION, null)
    {
        Text = str;
    }

    public string Text { get; protected set; }
}
