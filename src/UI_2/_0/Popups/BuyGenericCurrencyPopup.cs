/*
 * Shows a list of purchasable packs for one generic currency and reports clicks upward without
 * buying anything itself. Create instantiates the prefab and sets a localized title. OnRegister
 * forwards each item's purchase click into OnPurchaseClick, closes the popup from the close button
 * and listens for dialog-state mail. When this popup's own dialog reports SHOWN,
 * OnWindowInitialized fires. SetData fills the items with BuyCurrencyData, and UpdatePrice
 * refreshes their price labels.
 */
using Game.Core;
using Solvovel.App.Components.Links;
using Solvovel.App.Components.Links.Common;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;
using strange.extensions.signal.impl;
using UnityEngine;
using UnityEngine.UI;

namespace UI_2._0.Popups
{
	public class BuyGenericCurrencyPopup : GameUI.WindowView, Game.Mail.IMailSubscriber<Game.Mail.DialogStateUpdatedMessage>
	{
		private const string PrefabPath = "UI/Popups/GenericCurrencyBuyPopup";

		public readonly Signal<MoneyController.Product> OnPurchaseClick = new Signal<MoneyController.Product>();
		public readonly Signal OnWindowInitialized = new Signal();

		/// <summary>
		/// Each access looks up the linked child again by its id.
		/// </summary>
		private BuyGenericCurrencyDataGroup ItemsDataGroup => _.RequireLinks<BuyGenericCurrencyDataGroup>("#itemsDataGroup");
		private Button CloseButton => _.RequireComponent<Button>("#closeButton");
		private Text TitleText => _.RequireComponent<Text>("#title");

		public static void Create(string titleKey)
		{
			var popup = UIUtils.InstantinateElement(PrefabPath).GetComponent<BuyGenericCurrencyPopup>();
			popup.SetTitle(titleKey);
		}

		private void SetTitle(string titleKey)
		{
			TitleText.TrySetText(Game.Localization.Localization.GetText(titleKey));
		}

		protected override void OnRegister()
		{
			base.OnRegister();

			// Everything mapped here is registered with DisposeWith(this), which ties the
			// listeners' lifetime to the popup.
			ItemsDataGroup.SetupItem(x => x.OnPurchaseClick.MapListener(OnPurchaseClick.Dispatch).DisposeWith(this));
			ItemsDataGroup.SetupItem(x => x.DisposeWith(this));
			CloseButton.onClick.MapListener(Close).DisposeWith(this);
			Game.Mail.MailMessenger.SubscribeAsDisposable<Game.Mail.DialogStateUpdatedMessage>(this).DisposeWith(this);
		}

		public void SetData(System.Collections.Generic.IList<BuyCurrencyData> viewModel)
		{
			ItemsDataGroup.SetData(viewModel);
		}

		public void UpdatePrice()
		{
			ItemsDataGroup.Items.Foreach(x => x.UpdatePrice());
		}

		public void MailReceived(Game.Mail.DialogStateUpdatedMessage message)
		{
			// Ignores messages about other dialogs and any state other than SHOWN, so the signal
			// fires only for this popup.
			if (message.State != Game.Mail.DialogStateUpdatedMessage.DialogState.SHOWN || message.UpdatedDialog != DialogBehaviourInstance) return;

			OnWindowInitialized.Dispatch();
		}
	}

	public class BuyGenericCurrencyDataGroup : Solvovel.App.Components.Links.DataGroup.DataGroup<BuyCurrencyData, BuyGenericCurrencyItem>
	{
	}

	/// <summary>
	/// One pack row with an icon, a reward amount and a price, and two click targets.
	/// </summary>
	public class BuyGenericCurrencyItem : LinkNode, Solvovel.App.Components.IItemRenderer<BuyCurrencyData>, System.IDisposable
	{
		private BuyCurrencyData _data;

		private RawImage Icon => GetComponent<RawImage>("#icon");
		private Button BuyBackgroundButton => GetComponent<Button>("#buy-back");
		private CurrencyItemRenderer Reward => RequireLinks<CurrencyItemRenderer>("#reward");
		private ButtonLinks BuyButton => RequireLinks<ButtonLinks>("#buy-button");

		public Signal<MoneyController.Product> OnPurchaseClick = new Signal<MoneyController.Product>();

		protected override void OnInitialize()
		{
			base.OnInitialize();

			// The buy button and the row background both dispatch the same product, read from
			// _data at click time, so the latest SetData wins.
			BuyButton.OnClick.MapListener(() => OnPurchaseClick.Dispatch(_data.Product)).DisposeWith(this);
			BuyBackgroundButton.onClick.MapListener(() => OnPurchaseClick.Dispatch(_data.Product)).DisposeWith(this);
		}

		public void SetData(BuyCurrencyData data)
		{
			_data = data;

			Icon.texture = data.IapIcon;
			// The reward shows the row's currency with the product's Amount.
			Reward.SetData(new CurrencyCount(data.Currency, data.Product.Amount));
			UpdatePrice();
		}

		public void Dispose()
		{
			this.DisposeBy();
		}

		public void UpdatePrice()
		{
			// Shows the product's LocalizedPrice; runs from SetData and again whenever prices
			// update.
			BuyButton.Value.text = _data.Product.LocalizedPrice;
		}
	}

	public class BuyCurrencyData
	{
		public MoneyController.Product Product;
		public Price.CurrencyType Currency;
		public Texture IapIcon;
	}
}
