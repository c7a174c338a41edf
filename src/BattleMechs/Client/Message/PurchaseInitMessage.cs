/*
 * Purchase start data: sku, offer id, price as a string, currency, quantity, receiver and battle
 * ids, a Store value and an analytic bundle.
 */
namespace BattleMechs.Client.Message
{
    public class PurchaseInitMessage
    {
        public AnalyticBundle analyticBundle;
        public string battleId;
        public string currency;
        public string OfferId;
        public string price;
        public int quantity;
        public string receiverId;
        public string sku;
        public Store Store;
    }
}
