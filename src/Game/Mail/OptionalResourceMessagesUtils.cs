namespace Game.Mail {
  public static class OptionalResourceMessagesUtils {
    /// <summary>
    /// Tells the resource panels that the screen deals in no optional currency, so only the
    /// panels that always show stay visible.
    /// </summary>
    public static void SendDefaultOptionalResources() {
      MailMessenger.AddMessageToInbox(new OptionalResourceMailMessage());
    }
  }
}
