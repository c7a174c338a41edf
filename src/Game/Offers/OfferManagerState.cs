/*
 * Offer manager run state: stopped or running.
 */
namespace Game.Offers
{
    public enum OfferManagerState
    {
        Stopped,
        Running,
    }
}
