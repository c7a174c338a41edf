/*
 * Buys an offer priced in game currency with a single server request. BeginPurchase sends a
 * PurchaseOfferRequest for the offer's id. Its success or failure callback drops the request and
 * finishes the purchase: success with the server's response, failure with a result chosen by
 * FromError. Canceling while the request runs stops it through Request.Stop.
 */
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Offer;
using Game.Requests;

namespace Game.Offers
{
    /// <summary>
    /// Buys an offer priced in game currency: the server takes the money and answers with what
    /// was given.
    /// </summary>
    public class OfferPurchaseByInGameCurrency : OfferPurchase
    {
        // A purchase is sent once: a repeat could buy it twice.
        private const int RetryCount = 0;
        private static readonly float[] Timeouts = { 0f };

        private PurchaseOfferRequest _request;

        public OfferPurchaseByInGameCurrency(IOffer offer, OfferAnalytics analytics)
            : base(offer, analytics)
        { }

        protected override void BeginPurchase()
        {
            _request = new PurchaseOfferRequest(Offer.Id, Analytics, OnSuccess, OnFailure, RetryCount, Timeouts);
            _request.Start();
        }

        protected override void CancelPurchase()
        {
            Request.Stop(ref _request);
        }

        private void OnSuccess(PurchaseOfferRequest request)
        {
            // The request has already answered, so it is dropped before the purchase finishes.
            _request = null;
            FinishPurchase(PurchaseResult.Success, request.Response);
        }

        private void OnFailure(PurchaseOfferRequest request)
        {
            _request = null;
            FinishPurchase(FromError(request.Error));
        }

        /// <summary>
        /// A failure with no answer from the server is a timeout.
        /// </summary>
        public static PurchaseResult FromError(Error error)
        {
            if (error == null)
            {
                return PurchaseResult.Timeout;
            }
            switch (error.Code)
            {
                // Several server codes mean a lack of money, and every one of them maps to
                // NotEnoughMoney.
                case ResponseError.NOT_ENOUGH_MONEY:
                case ResponseError.CLIENT_NOT_ENOUGH_MONEY:
                case ResponseError.Currency_Not_Enough:
                case ResponseError.NotEnoughCash:
                case ResponseError.Error_not_enough_money:
                    return PurchaseResult.NotEnoughMoney;
                case ResponseError.FORBIDDEN:
                    return PurchaseResult.Forbidden;
                case ResponseError.NotFound:
                case ResponseError.NoSuchEntity:
                    return PurchaseResult.ProductNotFound;
                // A connection error is treated like having no answer at all.
                case ResponseError.CONNECTION:
                    return PurchaseResult.Timeout;
            }
            // Any other code is judged by its status, so 503 gives ServerError and 400 gives
            // Unknown.
            return error.Status >= 500 ? PurchaseResult.ServerError : PurchaseResult.Unknown;
        }
    }
}
