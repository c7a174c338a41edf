/*
 * Supplies the Resources path of the full-size config to the shared offer item slot logic.
 */
namespace Game.Offers.UI
{
	public class FullSizeOfferItemCommonView : OfferItemCommonView
	{
        private const string ConfigPath = "UI/Offers/FullSizeOfferItemCommonViewConfig";

		protected override string GetConfigPath()
		{
			return ConfigPath;
		}
    }
}
