/*
 * Starter-pack popup for a drone promo. It shows the promo price, the drone reward summary, a
 * silver reward, a reference "normal price" taken from a second product, and an optional countdown
 * that closes the popup when it runs out. OnShow fills the labels, starts the timer on the
 * application-wide coroutine runner and subscribes to product updates. OnHide undoes these and
 * destroys the drone render copy. The OK button buys the promo product and sends the current
 * screen type in the purchase payload.
 */
using JetBrains.Annotations;
using Game.Core;
using Game.Localization;
using Game.Mail;
using GameUI;
using static PromoController;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public sealed class DronStarterPopup : Window, IMailSubscriber<ProductsUpdatedMailMessage>
{
    [SerializeField]
    private GameObject _timerPanel;

    [SerializeField]
    private Text _priceLabel;

    [SerializeField]
    private Text _timerLabel;

    [SerializeField]
    private Text _silverLabel;

    [SerializeField]
    private Text _rewardLabel;

    [SerializeField]
    private Text _periodLabel;

    [SerializeField]
    private Text _normalPriceLabel;

    [Header("Dron")]
    [SerializeField]
    private ItemsRendererToTexture _itemRenderer;

    [SerializeField]
    private RawImage _dronImage;

    private GameObject _dron;

    private Promo _promo;
    private Coroutine _timerCoroutine;
    private bool _needTimer;

    private const string PrefabPath = "UI/Popups/DronStarterPopup";
    private const string NormalPriceTag = "special/lunar_original_price_text";
    private const string GoldminerTimePeriodTag = "starter_pack/goldminer_time_period";
    private const string FakeSku = "resource_cost_for_2449c.com.solvovel.wwr";

    public static DronStarterPopup Create([NotNull]Promo message)
    {
        var popupObject = UIUtils.InstantinateElement(PrefabPath);
        var popup = popupObject.GetComponent<DronStarterPopup>();
        popup._promo = message;

        return popup;
    }

    public override void OnShow()
    {
        base.OnShow();

        _dron = Instantiate(_itemRenderer.gameObject);
        _dron.GetComponent<ItemsRendererToTexture>().uiTexSprite = _dronImage;

        // The promo must carry reward data here, since both reward fields are read without a
        // check.
        _rewardLabel.text = UIUtils.GetFormattedStringForMoney(_promo.Info.reward.dronHardSummary);
        _periodLabel.text = Localization.GetText(GoldminerTimePeriodTag, false);
        _silverLabel.text = UIUtils.GetFormattedStringForMoney(_promo.Info.reward.soft);

        // When the reference SKU is unknown to the store, the normal-price label is hidden.
        // Otherwise it shows the localized prefix, a space and that product's price.
        var productFake = MoneyController.ProductBySku(FakeSku);
        if (productFake != null)
        {
            _normalPriceLabel.text = Localization.GetText(NormalPriceTag, false) + " " + productFake.LocalizedPrice;
        }
        else
        {
            _normalPriceLabel.gameObject.SetActive(false);
        }

        _priceLabel.text = MoneyController.ProductBySku(_promo.Info.sku).LocalizedPrice;

        // A countdown of 0 or more shows the timer panel; a negative one hides it and starts no
        // timer. At exactly 0 the coroutine closes the popup on its first pass, since only values
        // above 0 keep it running.
        _needTimer = _promo.GetCountdown() >= 0;
        _timerPanel.SetActive(_needTimer);
        // The null check keeps a second show from starting another countdown while a handle is
        // still stored.
        if (_needTimer && _timerCoroutine == null)
        {
            // The coroutine runs on the shared runner, not on this component, so it keeps going
            // whether or not this object is active. That is why OnHide stops it.
            _timerCoroutine = Game.Core.ApplicationContext.CoroutineRunner.Start(TimerCoroutine());
        }

        AnalyticsUtils.TrackStarterPackClick(_promo.Info.sku);
        MailMessenger.Subscribe<ProductsUpdatedMailMessage>(this);
    }

    public override void OnOKButtonClick()
    {
        base.OnOKButtonClick();

        // The current screen's type name is sent as the third payload field; the first two fields
        // are empty.
        var parameters = Game.Core.MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.ScreenType.ToString();
        Game.Core.ApplicationContext.MoneyController.PurchaseProduct(MoneyController.ProductBySku(_promo.Info.sku), new PurchasePayload(string.Empty, string.Empty, parameters));
    }

    public override void OnHide()
    {
        MailMessenger.Unsubscribe<ProductsUpdatedMailMessage>(this);

        if (_dron != null)
        {
            Destroy(_dron);
        }

        _itemRenderer = null;

        if (_timerCoroutine != null)
        {
            // Clearing the handle lets the next OnShow pass the null check there and start a fresh
            // timer.
            Game.Core.ApplicationContext.CoroutineRunner.Stop(_timerCoroutine);
            _timerCoroutine = null;
        }
        base.OnHide();
    }

    private IEnumerator TimerCoroutine()
    {
        while (true)
        {
            float left = _promo.GetCountdown();

            if (left > 0)
            {
                _timerLabel.text = UIUtils.GetStringForSeconds(left);
            }
            else
            {
                break;
            }

            yield return new WaitForSeconds(1f);
        }

        Close();
    }

    public void MailReceived(ProductsUpdatedMailMessage message)
    {
        // Only the label texts are refreshed. The normal-price label's visibility stays as OnShow
        // set it.
        _priceLabel.text = MoneyController.ProductBySku(_promo.Info.sku).LocalizedPrice;
        var productFake = MoneyController.ProductBySku(FakeSku);
        if (productFake != null)
        {
            _normalPriceLabel.text = Localization.GetText(NormalPriceTag, false) + " " + productFake.LocalizedPrice;
        }
    }
}
