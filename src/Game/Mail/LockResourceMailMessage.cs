namespace Game.Mail {
  /// <summary>
  /// Locks or unlocks the buttons of the resource panels while something must not be interrupted.
  /// </summary>
  public class LockResourceMailMessage : MailMessage {
    public bool IsLocked { get; protected set; }

    public LockResourceMailMessage(bool isLocked) : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(LockResourceMailMessage).ToString())) {
      IsLocked = isLocked;
    }
  }
}
