/*
 * Buys the next hangar preset. It checks availability and the hard-currency balance locally before
 * calling the server with the next index. A successful purchase applies the returned wallet and
 * raises the local preset count. A shortage, whether detected locally or reported by the server,
 * opens the currency purchase prompt before the error callback.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Player;
using Game.Core;
using Scripts.Utils;

public class PresetsApiProvider : IPresetsApiProvider
{
    public void BuySet(Action onSuccess, ErrorCallback onError)
    {
        var presetsServerDataProvider = Player.PresetsServerData;
        if (!presetsServerDataProvider.Available)
        {
            // Returns without calling either callback.
            return;
        }

        var nextIndex = presetsServerDataProvider.Count;
        var max = presetsServerDataProvider.Config.HangarPresetsMaxCount;
        // The balance is checked before the maximum, so a player at the limit who is short of
        // currency still gets the prompt and an error with status 0.
        if (MenuContext.Wallet.GetCurrencyCount(Price.CurrencyType.HARD) < presetsServerDataProvider.Config.HangarPresetsPriceHard)
        {
            MenuContext.BuyCurrencySignal.Dispatch(Price.CurrencyType.HARD);
            onError.SafeInvoke(0, ResponseError.CLIENT_NOT_ENOUGH_MONEY, null);
            return;
        }

        if (nextIndex >= max)
        {
            // At the limit the method returns silently, with no callback.
            return;
        }

        RestApiClient.PlayerResource.BuyHangarSet(nextIndex, walletState =>
        {
            MenuContext.Wallet.Apply(walletState);
            // The count is derived from the requested index, for example buying index 2 sets the
            // count to 3.
            Player.ServerPlayerData.HangarPresetsCount = nextIndex + 1;
            onSuccess.SafeInvoke();
        }, (status, code, message) =>
        {
            if (code == ResponseError.CLIENT_NOT_ENOUGH_MONEY)
            {
                MenuContext.BuyCurrencySignal.Dispatch(Price.CurrencyType.HARD);
            }

            onError.SafeInvoke(status, code, message);
        });
    }
}
