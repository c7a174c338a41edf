/*
 * Keeps the client's currency and shard balances in a Price, overwrites them with absolute values
 * from many server responses and posts a wallet change mail for each value set. Begin creates a
 * fresh Price, seeds it from the loaded player data and listens to REST responses for garage and
 * full-player data. TryBuy checks a price against the balances. When money is short it opens a
 * conversion popup, a currency purchase request or a shard purchase instead. The conversion
 * methods ask the server to convert or price hard currency and apply the balances it returns.
 */
using Game.Core;
using BattleMechs.Client;
using System;
using System.Collections.Generic;
using Scripts.Utils;
using BattleMechs.Client.Message;
using Game.Mail;
using BattleMechs.Client.Message.Player;
using BattleMechs.Client.Message.Chest;
using Game.Shards;
using GameUI;

public class Wallet : Service
{
    #region events
    /// <summary>
    /// Replaced in Begin, so a restart discards earlier balances.
    /// </summary>
    public Price Currencies { get; private set; }
    #endregion

    #region fields
    /// <summary>
    /// Request started from the conversion popup; its callbacks clear it and End releases it.
    /// </summary>
    Holder _holder;
    #endregion

    #region Service
    public override void Begin()
    {
        Currencies = new Price();
        // Seeds the balances before subscribing, so later garage and full-player responses
        // overwrite them.
        Apply(Player.serverPlayerData);
        RestApiClient.SubscribeToResponse(CheckResponse);
    }

    public override void End()
    {
        RestApiClient.UnsubscribeFromResponse(CheckResponse);
        Holder.SafeRelease(ref _holder);
    }
    #endregion

    /// <summary>
    /// Garage responses are applied through their embedded full player; other response types are
    /// ignored.
    /// </summary>
    private void CheckResponse(AbstractMessage response)
    {
        if (response is GarageMessage)
        {
            Apply(response as GarageMessage);
        }
        else if (response is FullPlayer)
        {
            Apply(response as FullPlayer);
        }
    }

    #region interface
    private void Apply(GarageMessage garage)
    {
        if (garage == null) return;
        Apply(garage.fullPlayer);
    }

    private void Apply(FullPlayer player)
    {
        if (player == null) return;
        // Main currencies are always set and announced, rpMoney feeding WP, while festival money
        // is announced only when it changed.
        SetCurrency(Price.CurrencyType.HARD, player.hardMoney);
        SetCurrency(Price.CurrencyType.SOFT, player.softMoney);
        SetCurrency(Price.CurrencyType.WP, player.rpMoney);
        SetCurrency(Price.CurrencyType.INFLUENCE, player.influence);

        ApplyServerDataForFestivalMoney(player.festivalMoney);
        ApplyServerDataForShards(player.Shards);
    }

    /// <summary>
    /// Used after conversions: sets all four main currencies, festival money, shards and the
    /// premium end time.
    /// </summary>
    public void Apply(VerifyPurchaseResponse vpr)
    {
        if (vpr == null) return;
        SetCurrency(Price.CurrencyType.HARD, vpr.hardCount);
        SetCurrency(Price.CurrencyType.SOFT, vpr.softCount);
        SetCurrency(Price.CurrencyType.INFLUENCE, vpr.influenceCount);
        SetCurrency(Price.CurrencyType.WP, vpr.rpCount);

        ApplyServerDataForFestivalMoney(vpr.festivalMoney);
        ApplyServerDataForShards(vpr.Shards);
        Player.premiumRestTimeLong = vpr.premiumUntil;

    }

    /// <summary>
    /// Sets only the four main currencies; shards, festival money and premium keep their values.
    /// </summary>
    public void Apply(PlayerWalletState walletState)
    {
        if (walletState == null) return;
        SetCurrency(Price.CurrencyType.HARD, walletState.Hard);
        SetCurrency(Price.CurrencyType.SOFT, walletState.Soft);
        SetCurrency(Price.CurrencyType.INFLUENCE, walletState.InfluencePoints);
        SetCurrency(Price.CurrencyType.WP, walletState.ResearchPoints);
    }

    /// <summary>
    /// Same fields as the purchase response except festival money.
    /// </summary>
    public void Apply(QuestEndResult message)
    {
        if (message == null) return;
        SetCurrency(Price.CurrencyType.HARD, message.hardMoney);
        SetCurrency(Price.CurrencyType.SOFT, message.softMoney);
        SetCurrency(Price.CurrencyType.INFLUENCE, message.influence);
        SetCurrency(Price.CurrencyType.WP, message.rpMoney);
        ApplyServerDataForShards(message.Shards);
        Player.premiumRestTimeLong = message.premiumUntil;
    }

    public void Apply(InboxResponseMessage message)
    {
        if (message == null) return;
        // Applies only when at least one diff is positive. With all diffs 0 the new values are
        // ignored, while softDiff 50 alone applies all four values and premium.
        if (message.hardDiff <= 0 && message.rpDiff <= 0 && message.softDiff <= 0 && message.influenceDiff <= 0)
            return;
        SetCurrency(Price.CurrencyType.HARD, message.hard);
        SetCurrency(Price.CurrencyType.SOFT, message.soft);
        SetCurrency(Price.CurrencyType.WP, message.rp);
        SetCurrency(Price.CurrencyType.INFLUENCE, message.influence);
        Player.premiumRestTimeLong = message.premium;
    }

    /// <summary>
    /// Only hard, soft and shards change; the other currencies keep their values.
    /// </summary>
    public void Apply(SellResponse message)
    {
        if (message == null) return;
        SetCurrency(Price.CurrencyType.HARD, message.hard);
        SetCurrency(Price.CurrencyType.SOFT, message.soft);
        ApplyServerDataForShards(message.Shards);
    }

    /// <summary>
    /// Has no null check on walletState. Each item is routed by its Type string, and items of other
    /// types are skipped.
    /// </summary>
    public void Apply(WalletUpdateMessage walletState)
    {
        foreach (var item in walletState.CurrentContent)
        {
            if (item.Type == "CURRENCY")
            {
                // Currency ids map through Price.CurrencyType.Generic, the same mapping ApplyShard
                // uses for shard ids.
                Price.CurrencyType type = Price.CurrencyType.Generic(item.Id);
                SetCurrency(type, item.Value);
            }
            else if (item.Type == "SHARD")
            {
                // Wrapped in IdWithLong so it follows the same path as shards from other
                // responses.
                IdWithLong shard = new IdWithLong();
                shard.id = item.Id;
                shard.value = item.Value;
                ApplyShard(shard);
            }
            else if (item.Type == "PREMIUM")
            {
                Player.premiumRestTimeLong = item.Value;
            }
        }
    }

    public void Apply(PlayerRewardMessage message)
    {
        if (message == null) return;
        SetCurrency(Price.CurrencyType.HARD, message.hardCount);
        SetCurrency(Price.CurrencyType.SOFT, message.softCount);
        SetCurrency(Price.CurrencyType.WP, message.rpCount);
        SetCurrency(Price.CurrencyType.INFLUENCE, message.Influence);

        ApplyServerDataForFestivalMoney(message.FestivalMoney);
        ApplyServerDataForShards(message.Shards);

        Player.premiumRestTimeLong = message.premiumUntil;
    }

    /// <summary>
    /// Sets hard, soft and WP; influence, shards and festival money are untouched.
    /// </summary>
    public void Apply(LaboratoryMessage message)
    {
        if (message == null) return;
        SetCurrency(Price.CurrencyType.HARD, message.hard);
        SetCurrency(Price.CurrencyType.SOFT, message.soft);
        SetCurrency(Price.CurrencyType.WP, message.rp);
    }

    private void ApplyServerDataForFestivalMoney(Collection<IdWithLong> serverFestivalMoney)
    {
        // Unlike SetCurrency, a value is set and announced only when it differs from the current
        // balance; a null conversion result changes nothing.
        Dictionary<Price.CurrencyType, long> ccyFestivalMoney = Price.ConvertServerFestivalMoney(serverFestivalMoney);

        if (ccyFestivalMoney == null) return;
        foreach (KeyValuePair<Price.CurrencyType, long> currency in ccyFestivalMoney)
        {
            Price.CurrencyType currencyType = currency.Key;
            if (GetCurrencyCount(currencyType) != currency.Value)
            {
                Currencies.Set(currencyType, currency.Value);
                MailMessenger.AddMessageToInbox(new WalletChangedMailMessage(currencyType));
            }
        }

    }

    /// <summary>
    /// A null collection is ignored; every listed shard is set and announced, whether or not it
    /// changed.
    /// </summary>
    public void ApplyServerDataForShards(Collection<IdWithLong> serverShards)
    {
        if (serverShards == null) return;
        foreach (IdWithLong shard in serverShards)
        {
            ApplyShard(shard);
        }
    }

    private void ApplyShard(IdWithLong shard)
    {
        Price.CurrencyType type = Price.CurrencyType.Generic(shard.id);
        Currencies.Set(type, shard.value);
        MailMessenger.AddMessageToInbox(new WalletShardsChangedMailMessage(shard.id));
    }

    /// <summary>Check if you can afford specific price</summary>
    public bool HaveEnoughMoney(Price price)
    {
        // Invalid prices never pass. Every money entry must be covered: a price of 100 soft with
        // 99 soft held returns false.
        if (!price.IsValid) return false;

        foreach (var item in price.Money)
        {
            if (item.Value > Currencies.Get(item.Key)) return false;
        }

        return true;
    }


    /// <summary>
    /// Stops at the first shortage, in this order: a soft main price opens the conversion popup,
    /// then a hard, WP, influence or JULY4_TOKEN main price dispatches BuyCurrencySignal, then a
    /// shard shortage starts a shard purchase. Each shortage invokes onFail with Money and returns
    /// false; otherwise onSuccess runs at once and true is returned. Balances are not changed here.
    /// </summary>
    public bool TryBuy(Price price, string convertionReason = "", string convertionSource = "", Action onSuccess = null, Action<PlayerRequestFailInfo> onFail = null, Action onCancel = null)
    {
        Price.CurrencyType notEnoughCurrencyType;
        if (CheckNotEnoughMoney(price, out notEnoughCurrencyType, Price.CurrencyType.SOFT))
        {
            ShowConversion(price.Get(notEnoughCurrencyType), convertionReason, convertionSource, onSuccess, onFail, onCancel);
            onFail.SafeInvoke(new PlayerRequestFailInfo(PlayerRequestFailReason.Money));
            return false;
        }
        //если не хватает валюты  - откроем окно обмена
        bool hasEnoughPrice = CheckNotEnoughMoney(price, out notEnoughCurrencyType, Price.CurrencyType.HARD, Price.CurrencyType.WP, Price.CurrencyType.INFLUENCE, Price.CurrencyType.JULY4_TOKEN);
        if (hasEnoughPrice)
        {
            MenuContext.BuyCurrencySignal.Dispatch(notEnoughCurrencyType);
            onFail.SafeInvoke(new PlayerRequestFailInfo(PlayerRequestFailReason.Money));
            return false;
        }
        Price.CurrencyType shardType;
        // The shard part of the price, if any, is compared with its own balance, e.g. 20 shards
        // needed and 15 held fails.
        if (price.TryGetShard(out shardType) && GetCurrencyCount(shardType) < price.Get(shardType))
        {
            ShardsUtils.OnShardPurchaseRequested(shardType.TypeId);
            onFail.SafeInvoke(new PlayerRequestFailInfo(PlayerRequestFailReason.Money));
            return false;
        }
        onSuccess.SafeInvoke();
        return true;
    }

    /// <summary>
    /// Looks only at the price's main type and reports a shortage only if that type is in
    /// typesToCheck and its balance is below the amount. E.g. main type SOFT at 500 with 300 held
    /// and SOFT listed gives true and SOFT; any other case gives UNDEFINED and false.
    /// </summary>
    bool CheckNotEnoughMoney(Price price, out Price.CurrencyType targetType, params Price.CurrencyType[] typesToCheck)
    {
        targetType = Price.CurrencyType.UNDEFINED;

        var priceMainConsumer = price.GetMainTypePrice();
        foreach (var item in typesToCheck)
        {
            if (priceMainConsumer.Key == item)
            {
                if (GetCurrencyCount(item) < priceMainConsumer.Value)
                {
                    targetType = item;
                    return true;
                }
            }
        }
        return false;
    }
    
    /// <summary>
    /// The popup offers to convert only the missing soft amount, so 500 needed with 300 held gives
    /// 200. Confirming starts ConvertHardToSoft and shows the loading splash. Both callbacks hide
    /// the splash and clear _holder, and a Money failure also opens the bank.
    /// </summary>
    void ShowConversion(long consumeAmount, string conversionReason, string conversionSource, Action onSuccess, Action<PlayerRequestFailInfo> onFail, Action onCancel)
    {
        long scShortage = consumeAmount - GetCurrencyCount(Price.CurrencyType.SOFT);
        
        Action onConfirm = () =>
        {
            _holder = ConvertHardToSoft(scShortage, conversionReason, conversionSource,
                    () =>
                    {
                        MenuContext.CoreGameUI.HideLoadingSplash();
                        onSuccess.SafeInvoke();
                        _holder = null;
                    },
                    (PlayerRequestFailInfo failReason) =>
                    {
                        MenuContext.CoreGameUI.HideLoadingSplash();
                        if (failReason.reason == PlayerRequestFailReason.Money)
                        {
                            MoneyController.ShowBank();
                        }
                        onFail.SafeInvoke(failReason);
                        _holder = null;
                    });
            MenuContext.CoreGameUI.ShowLoadingSplash();            
        };

        ConversionPopup popup = GameUI.ConversionPopup.Create(scShortage, onConfirm, onCancel);
    }

    #endregion

    #region conversion stuff
    /// <summary>
    /// On success the returned balances are applied through ConvertSuccess before onSuccess runs,
    /// so callers see the updated amounts. Errors are mapped to PlayerRequestFailInfo, and the
    /// returned Holder is the caller's to keep or release.
    /// </summary>
    public Holder ConvertHardToSoft(long scAmount, string reason, string source, Action onSuccess, Action<PlayerRequestFailInfo> onFail)
    {
        Holder ret = RestApiClient.PlayerResource.Convert(scAmount, reason, source,
            (vpr) =>
            {
                ConvertSuccess(vpr);
                onSuccess.SafeInvoke();
            },
            (errCode, rerr, emsg) => onFail.SafeInvoke(RestClientUtils.GetFailInfo(errCode, rerr, emsg)));
        return ret;
    }



    /// <summary>
    /// Same flow as ConvertHardToSoft, but through the bank endpoint.
    /// </summary>
    public Holder ConvertHardToSoftInBank(long scAmount, string reason, string source, Action onSuccess, Action<PlayerRequestFailInfo> onFail)
    {
        Holder ret = RestApiClient.PlayerResource.BankConvert(scAmount, reason, source,
            (vpr) =>
            {
                ConvertSuccess(vpr);
                onSuccess.SafeInvoke();
            },
            (errCode, rerr, emsg) => onFail.SafeInvoke(RestClientUtils.GetFailInfo(errCode, rerr, emsg)));
        return ret;
    }

    /// <summary>
    /// Overwrites balances from the response, tracks the soft and hard deltas and plays the
    /// purchase sound when a sound controller exists.
    /// </summary>
    private void ConvertSuccess(VerifyPurchaseResponse vpr)
    {
        Apply(vpr);
        AnalyticsUtils.TrackScEvent("conversion", vpr.deltaSoft);
        AnalyticsUtils.TrackHcEvent("conversion", vpr.deltaHard);
        if (UISoundsController.instance != null) UISoundsController.instance.PlaySound(UISounds.BuyResearchGold);
    }

    /// <summary>
    /// Asks the server what converting the soft amount costs in hard currency.
    /// </summary>
    public Holder GetSoftConversionCost(long scAmount, Action<int> onSuccess, Action<PlayerRequestFailInfo> onFail)
    {
        return RestApiClient.PlayerResource.Price(scAmount, cost => onSuccess.SafeInvoke(cost),
            (errCode, rerr, emsg) => onFail.SafeInvoke(RestClientUtils.GetFailInfo(errCode, rerr, emsg)));
    }

    /// <summary>
    /// Asks the server what the bank's conversion of the soft amount costs in hard currency.
    /// </summary>
    public Holder GetBankSoftConversionCost(long scAmount, Action<int> onSuccess, Action<PlayerRequestFailInfo> onFail)
    {
        return RestApiClient.PlayerResource.BankPrice(scAmount, cost => onSuccess.SafeInvoke(cost),
            (errCode, rerr, emsg) => onFail.SafeInvoke(RestClientUtils.GetFailInfo(errCode, rerr, emsg)));
    }

    /// <summary>
    /// Asks the server the hard currency cost of each influence amount, by amount.
    /// </summary>
    public Holder GetConversionInfluenceCost(List<int> amounts, Action<Dictionary<int, int>> onSuccess, Action<PlayerRequestFailInfo> onFail)
    {
        return RestApiClient.PlayerResource.PricesInfluence(amounts, costs => onSuccess.SafeInvoke(costs),
            (errCode, rerr, emsg) => onFail.SafeInvoke(RestClientUtils.GetFailInfo(errCode, rerr, emsg)));
    }

    /// <summary>
    /// Passes an empty source, tracks only the hard delta and applies the response directly instead
    /// of through ConvertSuccess.
    /// </summary>
    public Holder ConvertHardToInfluence(long scAmount, string reason, Action onSuccess, Action<PlayerRequestFailInfo> onFail)
    {
        Holder ret = RestApiClient.PlayerResource.ConvertInfluence(scAmount, reason, string.Empty,
            (vpr) =>
            {
                Apply(vpr);
                AnalyticsUtils.TrackHcEvent("conversion", vpr.deltaHard);
                if (UISoundsController.instance != null) UISoundsController.instance.PlaySound(UISounds.BuyResearchGold);
                onSuccess.SafeInvoke();
            },
             (errCode, rerr, emsg) => onFail.SafeInvoke(RestClientUtils.GetFailInfo(errCode, rerr, emsg)));
        return ret;
    }

    #endregion

    #region Currency manipulation
    public long GetCurrencyCount(Price.CurrencyType type)
    {
        return Currencies.Get(type);
    }

    public long GetCurrencyCountByString(string currencyId)
    {
        // Null or empty ids return 0 without a lookup; other ids map through
        // Price.CurrencyTypeByString.
        if (string.IsNullOrEmpty(currencyId))
            return 0;
        else
        {
            Price.CurrencyType targetCurrencyType = Price.CurrencyTypeByString(currencyId);
            return GetCurrencyCount(targetCurrencyType);
        }
    }

    /// <summary>
    /// Always overwrites the value. requireUpdate false skips the WalletChangedMailMessage;
    /// otherwise it is posted even when the value is unchanged.
    /// </summary>
    public void SetCurrency(Price.CurrencyType currencyType, long value, bool requireUpdate = true)
    {
        Currencies.Set(currencyType, value);
        if (requireUpdate) MailMessenger.AddMessageToInbox(new WalletChangedMailMessage(currencyType));
    }
    #endregion
}
