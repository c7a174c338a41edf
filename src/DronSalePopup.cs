/*
 * Sale popup for a drone promo. It shows the promo product's localized price, the drone reward
 * summary, a reference "normal price" taken from a second product, and an optional countdown.
 * Prices are written on show and rewritten on each ProductsUpdatedMailMessage while the popup is
 * shown. The OK button buys the promo product and tags the purchase with the current screen type.
 * The drone render copy, mail subscription and timer all start in OnShow and are released in
 * OnHide, so each show builds them again.
 */
using JetBrains.Annotations;
using Game.Core;
using Game.Localization;
using Game.Mail;
using GameUI;
using static PromoController;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public sealed class DronSalePopup : Window, IMailSubscriber<ProductsUpdatedMailMessage>
{
    [SerializeField]
    private GameObject _timerPanel;

    [SerializeField]
    private Text _timerLabel;

    [SerializeField]
    private Text _normalPriceLabel;

    [SerializeField]
    private Text _nextRewardLabel;

    [SerializeField]
    private Text _periodLabel;

    [SerializeField]
    private Text _greenButtonLabel;

    [Header("Dron")]
    [SerializeField]
    private ItemsRendererToTexture _itemRenderer;

    [SerializeField]
    private RawImage _dronImage;

    private GameObject _dronObject;
    private Promo _promo;
    private Coroutine _timerCoroutine;
    private bool _needTimer;

    private const string PrefabPath = "UI/Popups/DronSalePopup";
    private const string NormalPriceTag = "special/lunar_original_price_text";
    private const string GoldminerTimePeriodTag = "starter_pack/goldminer_time_period";
    private const string FakeSku = "drone_cost_for_1799c.com.solvovel.wwr";

    public static DronSalePopup Create([NotNull] Promo message)
    {
        var popupObject = UIUtils.InstantinateElement(PrefabPath);
        var popup = popupObject.GetComponent<DronSalePopup>();
        popup._promo = message;

        return popup;
    }

    public override void OnShow()
    {
        base.OnShow();
        _dronObject = Instantiate(_itemRenderer.gameObject);
        _dronObject.GetComponent<ItemsRendererToTexture>().uiTexSprite = _dronImage;
        // The promo SKU is expected to resolve to a product, since its price is read directly.
        _greenButtonLabel.text = MoneyController.ProductBySku(_promo.Info.sku).LocalizedPrice;
        // Without reward data, the next-reward label keeps whatever text the prefab has.
        if (_promo.Info.reward != null)
        {
            UIUtils.SetValueToText(_nextRewardLabel, UIUtils.GetFormattedStringForMoney(_promo.Info.reward.dronHardSummary));
        }
        _periodLabel.text = Localization.GetText(GoldminerTimePeriodTag, false);
        // A countdown of zero still counts as timed: the panel shows, and the coroutine closes the
        // popup on its first pass because 0 is not above 0. A negative countdown hides the panel
        // and starts no timer.
        _needTimer = _promo.GetCountdown() >= 0;
        _timerPanel.SetActive(_needTimer);
        TrySetNormalPrice();

        if (_needTimer)
        {
            // Started on this component, so Unity also stops the coroutine when the popup object
            // is disabled or destroyed. OnHide stops it explicitly as well.
            _timerCoroutine = StartCoroutine(TimerCoroutine());
        }

        // Tracked on every show, not only the first.
        AnalyticsUtils.TrackStarterPackClick(_promo.Info.sku);

        MailMessenger.Subscribe<ProductsUpdatedMailMessage>(this);
    }

    public override void OnHide()
    {
        if (_dronObject != null)
        {
            Destroy(_dronObject);
        }

        MailMessenger.Unsubscribe<ProductsUpdatedMailMessage>(this);

        if (_timerCoroutine != null)
        {
            StopCoroutine(_timerCoroutine);
            _timerCoroutine = null;
        }
        base.OnHide();
    }

    public override void OnOKButtonClick()
    {
        base.OnOKButtonClick();
        // The current screen's type name goes into the third payload field; the first two fields
        // are empty.
        var parameters = Game.Core.MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.ScreenType.ToString();
        Game.Core.ApplicationContext.MoneyController.PurchaseProduct(MoneyController.ProductBySku(_promo.Info.sku), new PurchasePayload(string.Empty, string.Empty, parameters));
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
        // Both price labels are rebuilt from the current products, so they follow any price change
        // reported after the popup opened.
        _greenButtonLabel.text = MoneyController.ProductBySku(_promo.Info.sku).LocalizedPrice;
        TrySetNormalPrice();
    }

    private void TrySetNormalPrice()
    {
        // The second SKU is read only for its localized price. When the store has no such product,
        // the label is hidden.
        var productFake = MoneyController.ProductBySku(FakeSku);
        if (productFake != null)
        {
            _normalPriceLabel.gameObject.SetActive(true);
            // The text is the localized prefix, a space, then the price, built with "{0} {1}".
            _normalPriceLabel.text = string.Format("{0} {1}", Localization.GetText(NormalPriceTag, false), productFake.LocalizedPrice);
        }
        else
        {
            _normalPriceLabel.gameObject.SetActive(false);
        }
    }
}
