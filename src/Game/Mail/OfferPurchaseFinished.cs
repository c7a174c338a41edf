/*
 * Immediate-notification mail message for a finished offer purchase. It holds the IPurchase and
 * its PurchaseResult, both fixed at construction.
 */
using Game.Offers;

namespace Game.Mail {
    public class OfferPurchaseFinished : MailMessage {
        public OfferPurchaseFinished(IPurchase purchase, PurchaseResult purchaseResult) : base(StorageType.IMMEDIATE_NOTIFICATION, GenMessageId(typeof(OfferPurchaseFinished).ToString())) {
            Purchase = purchase;
            PurchaseResult = purchaseResult;
        }

        public IPurchase Purchase { get; private set; }

        public PurchaseResult PurchaseResult { get; private set; }
    }
}
