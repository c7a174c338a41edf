/*
 * Shows one currency's count in a resource panel and keeps it current through mail messages. A
 * sub-panel is built from a prefab and given its SubPanelSettings before Construct runs, because
 * Subscribe and ActivateIfPossible read those settings. Create leaves Construct to the caller,
 * while CreateAndConstruct runs it at once. Construct subscribes to lock and wallet messages, and
 * for optional panels to optional-resource messages, then sets visibility, the animator's currency
 * and the shown count. Subclasses choose the currency through GetCurrencyType and gate showing
 * through IsAvailable; Suspend and Unsuspend drop and restore the subscriptions.
 */
using Game.Core;
using Game.Localization;
using Game.Logs;
using Game.Mail;
using GameUI;
using Solvovel.App.Utils.Extensions;
using static Price;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class BaseSubPanel : MonoBehaviour,
    Game.Mail.IMailSubscriber<OptionalResourceMailMessage>, Game.Mail.IMailSubscriber<LockResourceMailMessage>, Game.Mail.IMailSubscriber<WalletChangedMailMessage>
{
    [SerializeField]
    protected Text Count;
    [SerializeField]
    protected Button PlusButton;

    /// <summary>
    /// Last count shown; OnCurrencyChanged sends it as the previous value before overwriting it.
    /// </summary>
    protected long _count;

    protected SubPanelSettings _settings;

    public static BaseSubPanel CreateAndConstruct(SubPanelSettings settings)
    {
        var panel = Instantiate(settings.SubPanelPrefab).GetComponent<BaseSubPanel>();
        panel.SetupSettings(settings);
        // Construct must follow SetupSettings, since Subscribe reads _settings without a null
        // check.
        panel.Construct();
        return panel;
    }

    public static BaseSubPanel Create(SubPanelSettings settings)
    {
        var panel = Instantiate(settings.SubPanelPrefab).GetComponent<BaseSubPanel>();
        panel.SetupSettings(settings);
        return panel;
    }

    public void OnDestroy()
    {
        // Unsubscribe checks _settings for null, so a panel destroyed before its settings were set
        // still leaves the messenger.
        Unsubscribe();
    }

    public void SetParent(RectTransform targetTransform)
    {
        // Passing false keeps the panel's local layout instead of its world position when it moves
        // under the new RectTransform.
        gameObject.transform.SetParent(targetTransform, false);
    }

    public void MailReceived(OptionalResourceMailMessage message)
    {
        OnResourcePanelMessage(message.Currencies);
    }

    public virtual void OnPlusClick()
    {
        MenuContext.OnBuyResourceBySubPanel.Dispatch();
    }

    public virtual void Suspend()
    {
        Unsubscribe();
    }

    public virtual void Unsuspend()
    {
        // The wallet is read again because wallet messages sent while suspended were not received.
        SetCountForCurrencies(MenuContext.Wallet.GetCurrencyCount(GetCurrencyType()));
        Subscribe();
    }

    public virtual void Construct()
    {
        Subscribe();
        SetPlusButtonVisibility();
        ActivateIfPossible();
        RouteCurrencyToAnimator();
        SetCountForCurrencies(MenuContext.Wallet.GetCurrencyCount(GetCurrencyType()));
    }

    private void SetupSettings(SubPanelSettings settings)
    {
        _settings = settings;
    }

    protected void RouteCurrencyToAnimator()
    {
        var icon = gameObject.GetComponentInChildren<CurrencyAnimator>();
        if (icon != null)
        {
            icon.SetType(GetCurrencyType());
        }
    }

    protected virtual void Subscribe()
    {
        MailMessenger.Subscribe<LockResourceMailMessage>(this);
        MailMessenger.Subscribe<WalletChangedMailMessage>(this);

        // Optional panels start hidden (see ActivateIfPossible) and are shown only through
        // OptionalResourceMailMessage, so only they listen for it.
        if (_settings.IsOptional)
            MailMessenger.Subscribe<OptionalResourceMailMessage>(this);
    }

    protected virtual void Unsubscribe()
    {
        if (_settings != null && _settings.IsOptional)
            MailMessenger.Unsubscribe<OptionalResourceMailMessage>(this);

        MailMessenger.Unsubscribe<LockResourceMailMessage>(this);
        MailMessenger.Unsubscribe<WalletChangedMailMessage>(this);
    }

    protected virtual void OnResourcePanelMessage(HashSet<CurrencyType> currencies)
    {
        CurrencyType currency = GetCurrencyType();
        // The panel shows only if the set holds its currency and IsAvailable is true; an empty set
        // hides it.
        gameObject.SetActive(currencies.Contains(currency) && IsAvailable);
    }

    protected virtual void ActivateIfPossible()
    {
        // Non-optional panels show whenever available; optional ones stay hidden until an
        // optional-resource message lists their currency.
        gameObject.SetActive(!_settings.IsOptional && IsAvailable);
    }

    protected void SetCountForCurrencies(long count)
    {
        _count = count;

        Count.text = UIUtils.GetStringForResourcePanel(_count);
    }

    /// <summary>
    /// Defaults to true; subclasses override it to hide the panel depending on game state.
    /// </summary>
    protected virtual bool IsAvailable { get { return true; } }

    private void SetPlusButtonVisibility()
    {
        if (PlusButton != null && PlusButton.gameObject != null)
            PlusButton.gameObject.SetActive(_settings.WithPlusBtn);
    }

    protected virtual CurrencyType GetCurrencyType()
    {
        // Default UNDEFINED; subclasses override it to name their currency, and ExperienceSubPanel
        // keeps this default.
        return CurrencyType.UNDEFINED;
    }

    public void MailReceived(LockResourceMailMessage message)
    {
        // Collects every active Button under the panel, PlusButton included when active; a lock
        // message disables them and an unlock enables them again.
        var buttons = gameObject.GetComponentsInChildren<Button>();

        Scripts.Utils.Extensions.Foreach(buttons, x => x.interactable = !message.IsLocked);
    }

    public void MailReceived(WalletChangedMailMessage message)
    {
        if (message.CurrencyId == GetCurrencyType())
            OnCurrencyChanged();
    }

    protected virtual void OnCurrencyChanged()
    {
        CurrencyType currencyType = GetCurrencyType();

        // The previous value is taken from _count before SetCountForCurrencies replaces it, so the
        // message carries both counts, e.g. 120 and then 150.
        long currencyCountPrevious = _count;
        long currencyCount = MenuContext.Wallet.GetCurrencyCount(currencyType);
        var message = new CurrencyValueChangedMailMessage(currencyType, currencyCountPrevious, currencyCount);
        MailMessenger.AddMessageToInbox(message);
        SetCountForCurrencies(MenuContext.Wallet.GetCurrencyCount(currencyType));
    }
}
