/*
 * Starter-pack offer popup for a promo. Start fills the gold, premium-days and price labels and
 * shows a reference price from a fixed SKU if that product exists. If the promo has a countdown,
 * Start runs a one-second timer that closes the popup when time runs out, and it subscribes to
 * product updates so prices are refreshed. OK buys the promo's product, and OnDestroy unsubscribes
 * and stops the timer.
 */
using System;
using Extensions = Scripts.Utils.Extensions;
using Game.Core;
using Game.Localization;
using Game.Mail;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
public class MechStarterPopup : GameUI.Window, IMailSubscriber<ProductsUpdatedMailMessage>
{
	[SerializeField] private GameObject _timerPanel;
	[SerializeField] private Text _priceLabel;
	[SerializeField] private Text _timerLabel;
	[SerializeField] private Text _goldLabel;
	[SerializeField] private Text _premiumLabel;
	[SerializeField] private Text _premiumDetailsLabel;
	[SerializeField] private Text _normalPriceLabel;
	private PromoController.Promo _promo;
	private Coroutine _timerCoroutine;
	private const string PremiumTextTag = "starter_pack/premium_text";
	private const string GepardPremiumTextTag = "starter_pack/gepard_premium_text";
	private const string NormalPriceTag = "special/lunar_original_price_text";
	/// <summary>
	/// SKU looked up only as the reference price; if it is not found, the normal-price label is
	/// hidden.
	/// </summary>
	private const string FakeSku = "gold_2500_for_1999c.com.solvovel.wwr";
	bool _needTimer = false;
	public static MechStarterPopup Create(PromoController.Promo message)
	{
		MechStarterPopup popup = UIUtils.InstantinateElement("UI/Popups/MechStarterPopup").GetComponent<MechStarterPopup>();
		popup._promo = message;
		return popup;
	}
	public override void Start()
	{
		base.Start();
		_goldLabel.text = UIUtils.GetFormattedStringForMoney(_promo.Info.reward.hard);
		// The premium value is divided by 86,400,000 (milliseconds per day) with integer division,
		// so 259,200,000 gives 3 and one and a half days gives 1.
		long rawPremiumTime = _promo.Info.reward.premium / 24 / 60 / 60 / 1000;
		_premiumLabel.text = rawPremiumTime.ToString();
		_premiumDetailsLabel.text = Localization.GetText(PremiumTextTag) + " " + rawPremiumTime + " " + Localization.GetText(GepardPremiumTextTag);
		_priceLabel.text = MoneyController.ProductBySku(_promo.Info.sku).LocalizedPrice;
		MoneyController.Product price = MoneyController.ProductBySku(FakeSku);
		if (price != null)
		{
			_normalPriceLabel.text = Localization.GetText(NormalPriceTag, false) + " " + price.LocalizedPrice;
		}
		else
		{
			_normalPriceLabel.gameObject.SetActive(false);
		}
		// A countdown of 0 or more shows the panel and starts the timer; the timer closes the
		// popup on its first check when the countdown is not above 0.
		_needTimer = _promo.GetCountdown() >= 0;
		_timerPanel.SetActive(_needTimer);
		if (_needTimer)
		{
			// The coroutine runs on the application's runner rather than on this object, so
			// OnDestroy has to stop it explicitly.
			_timerCoroutine = ApplicationContext.CoroutineRunner.Start(TimerCoroutine());
		}
		AnalyticsUtils.TrackStarterPackClick(_promo.Info.sku);
		MailMessenger.Subscribe<ProductsUpdatedMailMessage>(this);
	}
	public override void OnOKButtonClick()
	{
		base.OnOKButtonClick();
		string screenType = MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.ScreenType.ToString();
		// The name of the current screen type goes into the purchase payload together with the
		// promo's product.
		ApplicationContext.MoneyController.PurchaseProduct(MoneyController.ProductBySku(_promo.Info.sku), new PurchasePayload("", "", screenType));
	}
	public override void OnDestroy()
	{
		// Unsubscribing keeps MailReceived from touching labels of a destroyed popup.
		MailMessenger.Unsubscribe<ProductsUpdatedMailMessage>(this);
		if (_timerCoroutine != null)
		{
			ApplicationContext.CoroutineRunner.Stop(_timerCoroutine);
			_timerCoroutine = null;
		}
	}
	private IEnumerator TimerCoroutine()
	{
		float left = 0;
		while (true)
		{
			// Polled once per second: the label shows the remaining time while it is positive,
			// then the loop exits and the popup closes.
			left = _promo.GetCountdown();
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
		// Refreshes both prices when product data changes; unlike Start, it never hides or reshows
		// the normal-price label.
		_priceLabel.text = MoneyController.ProductBySku(_promo.Info.sku).LocalizedPrice;
		MoneyController.Product price = MoneyController.ProductBySku(FakeSku);
		if (price != null)
		{
			_normalPriceLabel.text = Localization.GetText(NormalPriceTag, false) + " " + price.LocalizedPrice;
		}
	}
}
