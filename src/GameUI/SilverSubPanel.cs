/*
 * Shows the SOFT currency; the plus button sends the base buy signal and opens the bank screen
 * with its mode parameter set to the SC state.
 */
using System.Collections.Generic;
using Game.Core;
using Game.UI;
using static Price;

namespace GameUI
{
    public class SilverSubPanel : BaseSubPanel
    {
        public override void OnPlusClick()
        {
            base.OnPlusClick();
            var parameters = new Dictionary<string, string>();
            parameters.Add("mode", BankScreenPart.BankUIState.SC.ToString());
            UIScreen.Show(ScreensManager.Screens.Bank, parameters);
        }

        protected override CurrencyType GetCurrencyType()
        {
            return CurrencyType.SOFT;
        }
    }
}
