/*
 * A button whose child CurrencyItemRenderer, found through currencyViewKeys, shows a currency
 * amount; SetCurreny passes the value straight to it.
 */
namespace MVCS.View.Gacha.Lottery.Widgets
{
    using Solvovel.App.Components.Links.Common;

    public class CurrencyCountButton : ButtonLinks
    {
        #region Default keys

        private static readonly string[] currencyViewKeys = {"#currencyView", string.Empty};

        #endregion

        #region Links

        /// <summary>
        /// The child is looked up again on every access.
        /// </summary>
        public CurrencyItemRenderer CurrencyView
            => RequireLinks<CurrencyItemRenderer>(currencyViewKeys);

        #endregion
        
        public void SetCurreny(CurrencyCount value)
        {
            CurrencyView.SetData(value);
        }
    }
}
