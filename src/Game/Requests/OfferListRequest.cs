/*
 * Request that fetches the offer list from the REST API, passing its success and failure callbacks
 * through; the retry count and timeouts go to the base Request.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Message.Offer;
using Game.Core;

namespace Game.Requests
{
    internal class OfferListRequest : Request<OfferListMessage, OfferListRequest>
    {
        public OfferListRequest(Request<OfferListRequest>.OnSuccess onSuccess, Request<OfferListRequest>.OnFailure onFailure, int retryCount, float[] timeouts) : base(onSuccess, onFailure, retryCount, timeouts)
        {
        }

        protected override Holder DoRequest(Action<OfferListMessage> onSuccess, ErrorCallback onFailure)
        {
            return RestApiClient.OfferResource.GetOfferList(onSuccess, onFailure);
        }
    }
}
