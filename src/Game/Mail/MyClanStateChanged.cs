namespace Game.Mail
{
    /// <summary>
    /// Sent when the player gets into a clan or leaves it.
    /// </summary>
    public class MyClanStateChanged : MailMessage
    {
        public MyClanState NotificationType { get; private set; }

        public MyClanStateChanged(MyClanState state)
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(MyClanStateChanged).ToString()))
        {
            NotificationType = state;
        }
    }
}
