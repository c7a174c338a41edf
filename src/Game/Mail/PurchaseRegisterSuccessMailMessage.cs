/*
 * Mail message for a successfully registered purchase, holding the product, the OnePF Purchase and
 * the VerifyPurchaseResponse. It uses LONGTERM_NOTIFICATION storage, while the other mail messages
 * here use IMMEDIATE_NOTIFICATION.
 */
using BattleMechs.Client.Message;
using OnePF;

namespace Game.Mail {
    public class PurchaseRegisterSuccessMailMessage : MailMessage {
        public PurchaseRegisterSuccessMailMessage(MoneyController.Product product, Purchase purchase, VerifyPurchaseResponse vpr)
            : base(StorageType.LONGTERM_NOTIFICATION, GenMessageId(typeof(PurchaseRegisterSuccessMailMessage).ToString())) {
            Product = product;
            Purchase = purchase;
            Vpr = vpr;
        }

        public MoneyController.Product Product { get; private set; }
        public Purchase Purchase { get; private set; }
        public VerifyPurchaseResponse Vpr { get; private set; }
    }
}
