/*
 * Purchase registration payload: receipt and signature, store, receiver and battle ids, developer
 * payload, transaction id and sku, plus an analytic bundle, AppsFlyer data and offer analytics.
 */
using BattleMechs.Client.Message.Offer;

namespace BattleMechs.Client.Message
{
    public class RegisterPurchaseMessage
    {
        public AnalyticBundle analyticBundle;
        public AppsflyerData appsflyerData;
        public string battleId;
        public string developerPayload;
        public OfferAnalytics offerAnalytics;
        public string receipt;
        public string receiverId;
        public string signature;
        public string sku;
        public Store store;
        public string transactionId;
        
        public RegisterPurchaseMessage()
        {
        }
        
        /// <summary>
        /// Sets the eight receipt fields in parameter order; analyticBundle, appsflyerData and
        /// offerAnalytics stay null unless assigned afterwards. Most parameters are strings, so
        /// swapped arguments compile without error.
        /// </summary>
        public RegisterPurchaseMessage(string receipt, string signature, Store store, string receiverId, string battleId,
            string developerPayload, string transactionId, string sku)
        {
            this.receipt = receipt;
            this.signature = signature;
            this.store = store;
            this.receiverId = receiverId;
            this.battleId = battleId;
            this.developerPayload = developerPayload;
            this.transactionId = transactionId;
            this.sku = sku;
        }
    }
}
