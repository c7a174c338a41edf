/*
 * How an offer is paid: real money, in-game currency, or undefined.
 */
namespace Game.Offers
{
    public enum OfferPurchaseModel
    {
        ByReal,
        ByInGameCurrency,
        Undefined,
    }
}
