using BattleMechs.Client.Message.Offer;
using Game.Core;
using Game.Mail;

namespace Game.Offers
{
    /// <summary>
    /// Buys a real-money offer through the store: the offer's SKU is bought with the money
    /// controller and the purchase ends with the store's result for that SKU.
    /// </summary>
    public class OfferPurchaseByReal : OfferPurchase, IMailSubscriber<InAppPurchaseFinished>
    {
        private const string Source = "offer";

        public OfferPurchaseByReal(IOffer offer, OfferAnalytics analytics)
            : base(offer, analytics)
        { }

        protected override void BeginPurchase()
        {
            var product = MoneyController.ProductBySku(Offer.Sku);
            if (product == null)
            {
                FinishPurchase(PurchaseResult.ProductNotFound);
                return;
            }

            MailMessenger.Subscribe<InAppPurchaseFinished>(this);
            ApplicationContext.MoneyController.PurchaseProduct(product,
                new PurchasePayload(string.Empty, string.Empty, Source, Analytics));
        }

        protected override void CancelPurchase()
        {
            MailMessenger.Unsubscribe<InAppPurchaseFinished>(this);
        }

        public void MailReceived(InAppPurchaseFinished message)
        {
            // Results of other products' purchases are not this purchase's.
            if (message.Product != null && message.Product.Sku != Offer.Sku)
            {
                return;
            }
            MailMessenger.Unsubscribe<InAppPurchaseFinished>(this);
            FinishPurchase(FromStoreResult(message.Result), message.Vpr);
        }

        /// <summary>
        /// Without billing the money controller has already asked the player to log in, so the
        /// purchase ends as canceled with no failure popup.
        /// </summary>
        public static PurchaseResult FromStoreResult(MoneyController.PurchaseResult result)
        {
            switch (result)
            {
                case MoneyController.PurchaseResult.Success:
                    return PurchaseResult.Success;
                case MoneyController.PurchaseResult.AlreadyOwn:
                    return PurchaseResult.AlreadyOwn;
                case MoneyController.PurchaseResult.Canceled:
                case MoneyController.PurchaseResult.BillingNotSupported:
                    return PurchaseResult.Canceled;
                case MoneyController.PurchaseResult.ValidationFailure:
                    return PurchaseResult.ValidationFailure;
                case MoneyController.PurchaseResult.Forbidden:
                    return PurchaseResult.Forbidden;
                default:
                    return PurchaseResult.Unknown;
            }
        }
    }
}
