/*
 * Long-term mail message whose processed flag starts false. Outside code sets the flag through
 * OnMarkIsProcessed, and IsProcessed reports it, replacing the base check.
 */
namespace Game.Mail {
  public class TwoStepDispatchedMail : MailMessage {
    public TwoStepDispatchedMail(string id) : base(StorageType.LONGTERM_NOTIFICATION, id) {
    }
    
    public void OnMarkIsProcessed(bool isProcessed) {
      _isProcessed = isProcessed;
    }

    private bool _isProcessed;

    override public bool IsProcessed() {
      return _isProcessed;
    }
  }
}
