/*
 * Checks and changes currency balances held in MenuContext.Wallet. CheckEnoughMoney turns
 * HasEnough into a promise: it resolves when the balance covers the price and is canceled
 * otherwise. When the balance is short, it also dispatches BuyCurrencySignal with the missing
 * currency type by default. Deposit and Withdraw read the balance, compute the new amount, and
 * write it back with SetCurrency.
 */
using Game.Core;
using MVCS.Controller;
using RSG;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace MVCS.Services.Player
{
    public class WalletService : IWalletService
    {
        [Inject] private BuyCurrencySignal _buyCurrencySignal;

        public bool HasEnough(CurrencyCount price)
        {
            var currentCurrency = MenuContext.Wallet.GetCurrencyCount(price.CurrencyType);
            // An equal balance counts as enough: a balance of 100 against a price of 100 gives
            // true.
            return currentCurrency >= price.Count;
        }

        public IPromise CheckEnoughMoney(CurrencyCount price, bool openBank = true)
        {
            var isEnough = HasEnough(price);
            if (isEnough)
            {
                return Promise.Resolved();
            }

            // Pass openBank false to learn about a shortfall without the buy-currency signal being
            // dispatched.
            if (openBank)
            {
                BuyCurrencyHandler(price.CurrencyType);
            }

            return Promise.Canceled();
        }

        public void Deposit(CurrencyCount currencyCount)
        {
            var cur = MenuContext.Wallet.Currencies.Get(currencyCount.CurrencyType);
            var newC = cur + currencyCount.Count;
            MenuContext.Wallet.SetCurrency(currencyCount.CurrencyType, newC, true);
        }

        public bool Withdraw(CurrencyCount currencyCount)
        {
            var cur = MenuContext.Wallet.Currencies.Get(currencyCount.CurrencyType);
            var newC = cur - currencyCount.Count;
            // Withdraw never lets the balance go negative. A balance of 30 with a withdrawal of 50
            // gives -20, so it returns false and leaves the wallet unchanged. Withdrawing exactly
            // 30 gives 0 and succeeds.
            if (newC < 0)
                return false;
            MenuContext.Wallet.SetCurrency(currencyCount.CurrencyType, newC, true);
            return true;
        }

        private void BuyCurrencyHandler(Price.CurrencyType priceCurrencyType)
        {
            _buyCurrencySignal.Dispatch(priceCurrencyType);
        }
    }
}
