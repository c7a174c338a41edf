/*
 * Wallet message whose currency comes from Price.CurrencyType.Generic applied to id.
 */
namespace Game.Mail {
  public class WalletShardsChangedMailMessage : WalletChangedMailMessage {
    public WalletShardsChangedMailMessage(string id) {
      CurrencyId = Price.CurrencyType.Generic(id);
    }
  }
}
