/*
 * Shows the HARD currency; the plus button sends the base buy signal and then opens the bank
 * screen with no parameters.
 */
using Game.Core;
using Game.UI;
using static Price;

namespace GameUI 
{
    public class GoldSubPanel : BaseSubPanel
    {
        public override void OnPlusClick()
        {
            base.OnPlusClick();
            UIScreen.Show(ScreensManager.Screens.Bank, null);
        }

        protected override CurrencyType GetCurrencyType()
        {
            return CurrencyType.HARD;
        }
    }
}
