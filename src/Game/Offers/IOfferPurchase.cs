/*
 * A purchase that also exposes the offer it buys.
 */
using BattleMechs.Client.Message;

namespace Game.Offers
{
    public interface IOfferPurchase : IPurchase
    {
        IOffer Offer { get; }
    }
}
