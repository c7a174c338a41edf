using RSG;

namespace MVCS.Services.Player
{
	/// <summary>
	/// Checks, withdraws and deposits the player's currencies.
	/// </summary>
	public interface IWalletService
	{
		bool HasEnough(CurrencyCount price);

		IPromise CheckEnoughMoney(CurrencyCount price, bool openBank = true);

		void Deposit(CurrencyCount currencyCount);

		bool Withdraw(CurrencyCount currencyCount);
	}
}
