using System;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Offer;

namespace Game.Offers
{
    /// <summary>
    /// One purchase of an offer: Created, then Running once launched, then Finished with a result;
    /// Finished is raised once.
    /// </summary>
    public abstract class OfferPurchase : IOfferPurchase
    {
        public event Action<IPurchase, PurchaseResult, VerifyPurchaseResponse> Finished;

        protected OfferPurchase(IOffer offer, OfferAnalytics analytics)
        {
            Offer = offer;
            Analytics = analytics;
            State = PurchaseState.Created;
        }

        public IOffer Offer { get; private set; }

        public OfferAnalytics Analytics { get; private set; }

        public PurchaseState State { get; private set; }

        public void Launch()
        {
            if (State != PurchaseState.Created)
            {
                return;
            }
            State = PurchaseState.Running;
            BeginPurchase();
        }

        /// <summary>
        /// A running purchase ends as Canceled; a finished one stays as it ended.
        /// </summary>
        public void Cancel()
        {
            if (State == PurchaseState.Finished)
            {
                return;
            }
            CancelPurchase();
            FinishPurchase(PurchaseResult.Canceled);
        }

        protected abstract void BeginPurchase();

        protected abstract void CancelPurchase();

        protected void FinishPurchase(PurchaseResult result, VerifyPurchaseResponse response = null)
        {
            if (State == PurchaseState.Finished)
            {
                return;
            }
            State = PurchaseState.Finished;
            if (Finished != null)
            {
                Finished(this, result, response);
            }
        }
    }
}
