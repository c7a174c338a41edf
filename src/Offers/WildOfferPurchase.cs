/*
 * Real-money purchase for wild offers. It first makes sure the offer is marked read on the server,
 * then asks the purchase resource to initialise the wild offer, and only after that runs the base
 * purchase flow. A failure while marking the offer or while initialising it ends the purchase with
 * Timeout.
 */
using Game.Core;
using Game.Offers;
using GameUI;

namespace Offers
{
    public class WildOfferPurchase : OfferPurchaseByReal
    {
        public WildOfferPurchase(IOffer offer, BattleMechs.Client.Message.Offer.OfferAnalytics analytics)
            : base(offer, analytics)
        { }

        protected override void BeginPurchase()
        {
            if (Offer.Read)
            {
                InitPurchase();
            }
            else
            {
                // Marks just this offer, sending the purchase's analytics.
                MenuContext.OfferManager.MarkOffersAsRead(new System.Collections.Generic.Dictionary<string, BattleMechs.Client.Message.Offer.OfferAnalytics>
                {
                    {Offer.Id, Analytics}
                }, OnOfferMarkedAsRead, OnMarkOffersAsReadFailed);
            }
        }

        private void OnOfferMarkedAsRead(BattleMechs.Client.Message.Offer.OfferMarkAsReadMessage response)
        {
            InitPurchase();
        }

        private void InitPurchase()
        {
            // base.BeginPurchase is the success callback, so the standard purchase flow resumes
            // once initialisation succeeds.
            BattleMechs.Client.RestApiClient.PurchaseResource.InitWildOffer(Offer, base.BeginPurchase, OnMarkOffersAsReadFailed);
        }

        private void OnMarkOffersAsReadFailed(int status, BattleMechs.Client.Message.ResponseError code, BattleMechs.Client.Message.ErrorMessage message)
        {
            // Status and error details are ignored; every failure is reported as Timeout.
            FinishPurchase(PurchaseResult.Timeout);
        }
    }
}
