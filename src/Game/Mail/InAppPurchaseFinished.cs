/*
 * Immediate-notification mail message for a finished in-app purchase. It holds the product, the
 * VerifyPurchaseResponse and the PurchaseResult, which are set once in the constructor and are
 * read-only afterwards.
 */
using BattleMechs.Client.Message;

namespace Game.Mail {
    public class InAppPurchaseFinished : MailMessage {
        public InAppPurchaseFinished(MoneyController.Product product, VerifyPurchaseResponse vpr, MoneyController.PurchaseResult result)
            : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(InAppPurchaseFinished).ToString())) {
            Product = product;
            Vpr = vpr;
            Result = result;
        }

        public MoneyController.Product Product { get; private set; }
        public VerifyPurchaseResponse Vpr { get; private set; }
        public MoneyController.PurchaseResult Result { get; private set; }
    }
}
