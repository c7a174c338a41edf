/*
 * Shows a bank screen with two tabs. One tab sells hard-currency products through in-app
 * purchases, and the other sells soft-currency packs paid for by converting hard currency. Showing
 * the screen subscribes to tab changes and product-update mail, selects the tab that matches
 * _uiState, and rebuilds the panel; hiding it removes both subscriptions. Each rebuild clears the
 * info panel, adds one clickable element per product, and ends with a premium element. Clicks are
 * handled according to _uiState, which comes from the serialized initial value, SetMode or the
 * selected tab.
 */
using System.Collections.Generic;
using Game.Core;
using Game.Localization;
using Game.Mail;
using UnityEngine;

namespace GameUI
{
	public class BankScreenPart : BaseUIScreenPart, IMailSubscriber<ProductsUpdatedMailMessage>
	{
		public BaseInfoPanel bankInfoPanel;
		public BaseTabController bankModeTabController;
		
		/// <summary>
		/// SKUs passed to GetProductsBySku; each product's position in the returned list picks its
		/// icon tag, so the first gets "gold1", the second "gold2", and so on.
		/// </summary>
		[UnityEngine.SerializeField]
		private List<string> _goldProductsSku;

		/// <summary>
		/// When non-empty, this replaces the previous screen name as the analytics source for HC
		/// purchases; it is also passed as is to SC conversions. It is set only through
		/// SetAnalitycsKey.
		/// </summary>
		private string overrideAnalitycsSource;

		private const string GoldIcontag = "gold";
		private const string SilverIcontag = "silver";

		public BankLoginRequireController goToMarketController;

		/// <summary>
		/// The enum values double as tab indices: OnShowActions selects tab (int)_uiState and
		/// OnTabChanged casts the index back, so the enum order must follow the tab order.
		/// </summary>
		[UnityEngine.TooltipAttribute("UiState initial state.")]
		[UnityEngine.SerializeField]
		private BankUIState _uiState;

		public enum BankUIState
		{
			HC = 0,
			SC = 1
		}

		protected override void OnShowActions()
		{
			base.OnShowActions();
			SubscribeToEvents();
			this.bankModeTabController.SelectTab((int)this._uiState);
			this.UpdateUIState();
			// Stale conversion rates are refreshed here with no callback; the SC tab also requests
			// its own refresh with a redraw callback in UpdateUIState.
			if (!ApplicationContext.MoneyController.isSCConverUpToDate)
			{
				ApplicationContext.MoneyController.UpdateConvertionCost(null);
			}
			goToMarketController.UpdateState();
		}

		protected override void OnHideActions()
		{
			base.OnHideActions();
			UnSubscribeFromEvents();
		}

		private void SubscribeToEvents()
		{
			if (bankModeTabController != null)
				bankModeTabController.onTabChanged += OnTabChanged;

			MailMessenger.Subscribe(this);
		}

		private void UnSubscribeFromEvents()
		{
			if (bankModeTabController != null)
				bankModeTabController.onTabChanged -= OnTabChanged;

			MailMessenger.Unsubscribe(this);
		}

		/// <summary>
		/// Any string other than exactly "SC" (case-sensitive, null included) selects HC. This only
		/// stores the state, which takes effect on the next show or rebuild.
		/// </summary>
		public void SetMode(string mode)
		{
			if (string.Equals(mode, BankUIState.SC.ToString()))
			{
				_uiState = BankUIState.SC;
			}
			else
			{
				_uiState = BankUIState.HC;
			}
		}

		public void FillButtonsWithIAPValues()
		{
			bankInfoPanel.Clear();

			var products = MoneyController.GetProductsBySku(_goldProductsSku);
			for(int i = 0; i < products.Count; i++)
			{
				// The reference product lets the element show a default price when it differs from
				// this product's price.
				AddHCElement(
					valueTxt: UIUtils.GetFormatedStringForBigValues(products[i].Amount),
					isHC: true,
					valueIconPath: GoldIcontag + (i + 1),
					priceTxt: products[i].LocalizedPrice,
					referenceProduct: MoneyController.FindReferenceProductFor(products[i]),
					sku: products[i].Sku
				);
			}

			AddPremElement();
		}

		public void FillButtonsWithSCValues()
		{
			bankInfoPanel.Clear();
			var products = MoneyController.ProductsByType("SILVER");
			// Packs are sorted by ascending amount so icon numbers grow with size; for example,
			// amounts 500 and 100 get "silver2" and "silver1" respectively.
			products.Sort((l, r) => l.Amount.CompareTo(r.Amount));
			for (int i = 0; i < products.Count; i++)
			{
				AddSCElement(
					valueTxt: UIUtils.GetFormatedStringForBigValues(products[i].Amount),
					valueIconPath: SilverIcontag + (i + 1),
					sku: products[i].Sku
				);
			}

			AddPremElement();
		}

		private void AddHCElement(string valueTxt, bool isHC, string valueIconPath, string priceTxt, MoneyController.Product referenceProduct, string sku) 
		{
			var element = (BankInfoElement)bankInfoPanel.AddElement("UI/InfoElements/BankInfoElement");
			element.name += valueTxt;
			element.SetValues(sku, valueTxt, isHC, valueIconPath, priceTxt);
			element.onElementClicked += OnBankElementClicked;
			// The default price panel appears only when a reference product exists and its
			// localized price text differs from this one, for example a discounted offer.
			if (referenceProduct != null && !priceTxt.Equals(referenceProduct.LocalizedPrice))
			{
				element.ShowDefaultPricePanel(referenceProduct.LocalizedPrice);
			}
		}

		private void AddSCElement(string valueTxt, string valueIconPath, string sku)
		{
			// The price is looked up in scConvesionCost by the pack's amount. While rates are
			// stale, placeholder text is shown and the element also displays a loader.
			var priceTxt = ApplicationContext.MoneyController.isSCConverUpToDate
				? ApplicationContext.MoneyController.scConvesionCost[MoneyController.ProductBySku(sku).Amount].ToString()
				: "??? ???";

			var element = (BankInfoElement)bankInfoPanel.AddElement("UI/InfoElements/BankSCInfoElement");
			element.name += valueTxt;
			element.SetValues(sku, valueTxt, false, valueIconPath, priceTxt);
			element.onElementClicked += OnBankElementClicked;
			if (!ApplicationContext.MoneyController.isSCConverUpToDate)
			{
				element.ShowConversionRateLoader();
			}
		}

		private void AddPremElement()
		{
			var element = (BankInfoElement)bankInfoPanel.AddElement("UI/InfoElements/BankPremiumInfoElement");
			element.onElementClicked += OnPremElementClicked;
		}

		private void UpdateUIState()
		{
			switch (_uiState)
			{
				case BankUIState.HC:
					FillButtonsWithIAPValues();
					break;
				case BankUIState.SC:
					FillButtonsWithSCValues();
					// The panel is drawn at once with placeholders, then redrawn by the
					// FillButtonsWithSCValues callback once the cost update completes.
					if (!ApplicationContext.MoneyController.isSCConverUpToDate)
						ApplicationContext.MoneyController.UpdateConvertionCost(FillButtonsWithSCValues);
					break;
			}
		}

		private void OnTabChanged(int index)
		{
			// Only indices 0 and 1 match a case in UpdateUIState; any other index leaves the panel
			// unchanged.
			_uiState = (BankUIState)index;
			UpdateUIState();
		}

		private void OnBankElementClicked(string sku, BankInfoElement element)
		{
			switch (_uiState)
			{
				case BankUIState.HC:
					// The override key wins; otherwise the purchase is attributed to the screen
					// shown before this one.
					string analitycsSource = string.IsNullOrEmpty(overrideAnalitycsSource) ?  MenuContext.CoreGameUI.UIRoot.ScreensManager.GetPrevScreenName() : overrideAnalitycsSource;
					ApplicationContext.MoneyController.PurchaseProduct(MoneyController.ProductBySku(sku), new PurchasePayload(string.Empty, string.Empty, analitycsSource));
					break;
				case BankUIState.SC:
					// With stale rates no conversion is attempted; the no-connection popup's OK
					// button retries the cost update and redraws the SC tab.
					if (!ApplicationContext.MoneyController.isSCConverUpToDate)
					{
						ShowConnectionErrorPopup(() =>
						{
							ApplicationContext.MoneyController.UpdateConvertionCost(FillButtonsWithSCValues);
						});
					}
					else
					{
						int index;
						int cost;
						// Resolves the SKU into the option index and cost that SCBankOptionConvert
						// takes.
						ApplicationContext.MoneyController.GetConversionValues(sku, out index, out cost);

						element.ShowLoading();
						ApplicationContext.MoneyController.SCBankOptionConvert(index, cost, () =>
						{
							element.HideLoading();
						}, playerRequestFailInfo =>
						{
							element.HideLoading();
							// A Money failure switches to the HC tab so the player can buy hard
							// currency; calling OnTabChanged directly also sets _uiState and
							// rebuilds the panel.
							if (playerRequestFailInfo != null && playerRequestFailInfo.reason == PlayerRequestFailReason.Money)
							{
								bankModeTabController.SelectTab((int)BankUIState.HC);
								OnTabChanged((int)BankUIState.HC);
							}
							else
							{
								// Every other failure, including a null fail info, shows the error
								// popup with no retry action.
								ShowConnectionErrorPopup();
							}
						}, overrideAnalitycsSource);
					}

					break;
			}
		}

		private void OnPremElementClicked(string sku, BankInfoElement element)
		{
			// The screen name tells the premium popup which tab opened it; it stays empty for any
			// state outside the switch.
			var screen = string.Empty;
			switch (_uiState)
			{
				case BankUIState.HC:
					screen = "BankHC";
					break;
				case BankUIState.SC:
					screen = "BankSC";
					break;
			}
			PremiumPopup.Create(screen);
		}

		public void OnBackButtonClick()
		{
			MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowPrevScreen(true);
		}

		private void ShowConnectionErrorPopup(System.Action onOk = null)
		{
			ErrorPopup.CreateNoConnection(onOk);
		}

		/// <summary>
		/// Any product update rebuilds whichever tab is current.
		/// </summary>
		public void MailReceived(ProductsUpdatedMailMessage message)
		{
			UpdateUIState();
		}

		public void SetAnalitycsKey(string analitycsKey)
		{
			overrideAnalitycsSource = analitycsKey;
		}
	}
}
