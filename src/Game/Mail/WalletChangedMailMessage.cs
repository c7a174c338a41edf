/*
 * Immediate-notification message about a wallet change. Both constructors pass GenMessageId the
 * type name of WalletChangedMailMessage itself, so subclasses get the same id input. The
 * parameterless constructor leaves CurrencyId at its default, and subclasses assign it through the
 * protected setter.
 */
namespace Game.Mail {
  public class WalletChangedMailMessage : MailMessage {
    public Price.CurrencyType CurrencyId { get; protected set; }
    
    public WalletChangedMailMessage() : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(WalletChangedMailMessage).ToString())) {
    }

    public WalletChangedMailMessage(Price.CurrencyType currencyType) : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(WalletChangedMailMessage).ToString())) {
      CurrencyId = currencyType;
    }
  }
}
