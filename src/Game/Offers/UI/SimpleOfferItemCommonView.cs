/*
 * Gives OfferItemCommonView the Resources path of its config; everything else is inherited.
 */
namespace Game.Offers.UI
{
    public class SimpleOfferItemCommonView : OfferItemCommonView
    {
        private const string ConfigPath = "UI/Offers/SimpleOfferItemCommonViewConfig";
        
        protected override string GetConfigPath()
        {
            return ConfigPath;
        }
    }
}
