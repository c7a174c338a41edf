/*
 * Offers two premium products for purchase, and can also show the bonus the player would have
 * earned in a battle. Create stores the source, battle id and bonuses through Set before Unity
 * calls Start. Start subscribes to mail, resolves the serialized SKUs into products and builds one
 * green price button for each of the first two products, so the SKU list must yield at least two.
 * A ProductsUpdated message refreshes both prices, a PromoFinished message closes the window, and
 * OnHide removes both subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Game.Mail;
using Game.Core;

namespace GameUI
{
	public class PremiumPopup : Window, IMailSubscriber<PromoFinishedMailMessage>, IMailSubscriber<ProductsUpdatedMailMessage>
    {
        public BaseButtonsForPopup buttons;

		/// <summary>
		/// The order matters. Index 0 drives the first button and the Cancel purchase, and index 1
		/// drives the second button and the OK purchase.
		/// </summary>
		[SerializeField] private List<string> _premiumProductsSku;

		private string _source;
		private string _battleId;
		private bool _withBonus;
		private int _battleBonusSC;
		private int _battleBonusExp;

		private ButtonForPopup _premiumButton0;
		private ButtonForPopup _premiumButton1;

		private List<MoneyController.Product> _premiumProducts;

		[SerializeField] private RectTransform _mainPanel;
		[SerializeField] private Text _bonusSCText;
		[SerializeField] private Text _bonusXPText;
		[SerializeField] private GameObject _battleBonusPanel;
		[SerializeField] private Text _battleBonusSCText;
		[SerializeField] private Text _battleBonusExpText;
		[SerializeField] private int _battleBonusWindowsHeightOverride;

		[SerializeField] private Text _silverOriginalPriceText;
		[SerializeField] private Text _goldOriginalPriceText;
		[SerializeField] private GameObject _saleStripe;

		private const string _originalPriceText = "special/lunar_original_price_text";

        public static PremiumPopup Create(string source, string battleId, int bonusSC, int bonusXP)
        {
            PremiumPopup popup = UIUtils.InstantinateElement("UI/Popups/PremiumPopup").GetComponent<PremiumPopup>();
			// Set runs here, before Start, so _withBonus is already known when Start builds the
			// layout.
			popup.Set(source, battleId, bonusSC, bonusXP);
            return popup;
        }

        public static PremiumPopup Create(string source, string battleId)
        {
            return Create(source, battleId, 0, 0);
        }

        public static PremiumPopup Create(string source)
        {
            return Create(source, string.Empty);
        }

		public override void Start()
		{
			base.Start();
			MailMessenger.Subscribe<PromoFinishedMailMessage>(this);
			MailMessenger.Subscribe<ProductsUpdatedMailMessage>(this);
			_premiumProducts = MoneyController.GetProductsBySku(_premiumProductsSku);

			_bonusSCText.text = string.Format("+{0}%", Player.premiumPlusSC);
			_bonusXPText.text = string.Format("+{0}%", Player.premiumPlusXP);

			// The extra panel is shown only with a battle bonus, and then the main panel's height
			// is replaced by the serialized override while its width is kept.
			if (_withBonus)
			{
				_battleBonusPanel.SetActive(true);
				_battleBonusSCText.text = UIUtils.GetFormatedStringForBigValues(_battleBonusSC);
				_battleBonusExpText.text = UIUtils.GetFormatedStringForBigValues(_battleBonusExp);
				_mainPanel.sizeDelta = new Vector2(_mainPanel.sizeDelta.x, _battleBonusWindowsHeightOverride);
			}
			else
			{
				_battleBonusPanel.SetActive(false);
			}

			// This button's click goes to OnCancelButtonClick, which in this window buys product 0
			// rather than only dismissing.
			_premiumButton0 = buttons.AddButton(new ButtonForPopupParameters
			{
				Text = _premiumProducts[0].LocalizedPrice,
				Decision = ButtonDecisionColor.Good,
				OnClick = OnCancelButtonClick,
				PrefabPath = "UI/Popups/ButtonForPopupGreen"
			});

			_premiumButton1 = buttons.AddButton(new ButtonForPopupParameters
			{
				Text = _premiumProducts[1].LocalizedPrice,
				Decision = ButtonDecisionColor.Good,
				OnClick = OnOKButtonClick,
				PrefabPath = "UI/Popups/ButtonForPopupGreen"
			});
		}

		public override void OnHide()
		{
			MailMessenger.Unsubscribe<PromoFinishedMailMessage>(this);
			MailMessenger.Unsubscribe<ProductsUpdatedMailMessage>(this);
			base.OnHide();
		}

		public void Set(string source, string battleId, int bonusSC, int bonusXP)
		{
			_source = source;
			_battleId = battleId;
			// Either bonus being positive turns on the battle bonus panel. For example, bonusSC 0
			// with bonusXP 50 still shows it, with 0 in the SC field.
			_withBonus = bonusSC > 0 || bonusXP > 0;
			_battleBonusSC = bonusSC;
			_battleBonusExp = bonusXP;
		}

        public override void OnCancelButtonClick()
        {
			base.OnCancelButtonClick();
           	// Base click handling runs first and the purchase is requested afterwards. The payload
           	// carries the battle id and source, and its first field is left empty.
           	ApplicationContext.MoneyController.PurchaseProduct(_premiumProducts[0], new PurchasePayload(string.Empty, _battleId, _source));
        }

        public override void OnOKButtonClick()
        {
			base.OnOKButtonClick();
            ApplicationContext.MoneyController.PurchaseProduct(_premiumProducts[1], new PurchasePayload(string.Empty, _battleId, _source));
        }

		public void MailReceived(PromoFinishedMailMessage message)
		{
			Close();
		}

		public void MailReceived(ProductsUpdatedMailMessage message)
		{
			// Re-resolves the products by SKU so the prices follow the store, then rewrites the
			// labels on the existing buttons instead of adding new ones.
			_premiumProducts = MoneyController.GetProductsBySku(_premiumProductsSku);
			_premiumButton0.SetText(_premiumProducts[0].LocalizedPrice);
			_premiumButton1.SetText(_premiumProducts[1].LocalizedPrice);
		}
    }
}
