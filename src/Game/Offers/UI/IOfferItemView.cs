/*
 * View for one offer item that takes a model and can be destroyed.
 */
namespace Game.Offers.UI
{
    public interface IOfferItemView
    {
        void SetModel(IOfferItem model);

        void Destroy();
    }
}
