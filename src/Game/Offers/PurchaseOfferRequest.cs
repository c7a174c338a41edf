/*
 * Request that sends a purchase of the offer with the given id, together with its analytics, to
 * the REST offer resource and expects a VerifyPurchaseResponse. The retry count, timeouts and
 * callbacks are handed to the Request base. DoRequest supplies the actual REST call and returns
 * the holder of that pending call.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Offer;
using Game.Core;
using Game.Requests;

namespace Game.Offers
{
    class PurchaseOfferRequest : Request<VerifyPurchaseResponse, PurchaseOfferRequest>
    {
        private readonly string _id;

        private readonly OfferAnalytics _analytics;

        public PurchaseOfferRequest(string id, OfferAnalytics analytics,
        OnSuccess onSuccess, OnFailure onFailure, int retryCount, float[] timeouts)
            : base(onSuccess, onFailure, retryCount, timeouts)
        {
            _id = id;
            _analytics = analytics;
        }

        protected override Holder DoRequest(Action<VerifyPurchaseResponse> onSuccess, ErrorCallback onFailure)
        {
            return RestApiClient.OfferResource.PurchaseOffer(_id, _analytics, onSuccess, onFailure);
        }
    }
}
