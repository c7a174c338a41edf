/*
 * Shows the INFLUENCE currency; the plus button sends the base buy signal and then opens the
 * influence shop screen.
 */
using Game.UI;
using static Price;

namespace GameUI
{
    public class InfluenceSubPanel : BaseSubPanel
    {
        public override void OnPlusClick()
        {
            base.OnPlusClick();
            UIScreen.Show(ScreensManager.Screens.InfluenceShop, null);
        }

        protected override CurrencyType GetCurrencyType()
        {
            return CurrencyType.INFLUENCE;
        }
    }
}
