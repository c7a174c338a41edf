/*
 * Signal carrying a currency and an analytics key. The one-argument Dispatch sends an empty key.
 */
namespace MVCS.Controller {
    using static global::Price;
    using strange.extensions.signal.impl;

    public class BuyCurrencySignal : Signal<CurrencyType, string> {
		public void Dispatch(CurrencyType currencyType) {
			Dispatch(currencyType, string.Empty);
		}
	}
}
