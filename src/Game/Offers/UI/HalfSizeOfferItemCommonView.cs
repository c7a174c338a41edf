/*
 * Supplies the Resources path of the half-size config to the shared offer item slot logic.
 */
namespace Game.Offers.UI
{
	public class HalfSizeOfferItemCommonView : OfferItemCommonView
	{
        private const string ConfigPath = "UI/Offers/HalfSizeOfferItemCommonViewConfig";

		protected override string GetConfigPath()
		{
			return ConfigPath;
		}
    }
}
