/*
 * Shows a currency chosen at runtime. SetupCurrency must run before Construct, because it sets the
 * currency that GetCurrencyType hands to the subscription and wallet checks; it also shows the
 * count and swaps the icon by the currency's type id.
 */
using Game.Core;
using UnityEngine;
using UnityEngine.UI;
using static Price;

namespace GameUI {
    public class GenericCurrencySubPanel : BaseSubPanel
    {
        [SerializeField]
        private Image _icon;

        private CurrencyType _currency;

        public void SetupCurrency(CurrencyType currency)
        {
            _currency = currency;
            long count = MenuContext.Wallet.GetCurrencyCount(_currency);
            SetCountForCurrencies(count);
            ChangeIconById.Change(_currency.TypeId, _icon.gameObject);
        }

        public override void OnPlusClick()
        {
            // Skips the base dispatch and signals a purchase of this panel's currency only.
            MenuContext.BuyCurrencySignal.Dispatch(_currency);
        }

        protected override CurrencyType GetCurrencyType()
        {
            return _currency;
        }
    }
}
