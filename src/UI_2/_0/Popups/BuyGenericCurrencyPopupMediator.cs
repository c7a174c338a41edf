/*
 * Connects the currency purchase popup to the game. On registration it builds one row model per
 * IAP in the injected config, subscribes to product updates and to the popup's signals, and ties
 * all of these to the view's lifetime. Clicks become purchases through MoneyController with the
 * analytics source, and product updates refresh the prices. Once the popup is shown, it asks for a
 * currency panel for the same currency.
 */
using Solvovel.App.MVCS.Mediation;
using Game.Mail;
using Definitions;
using Game.Core;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using System.Collections.Generic;
using Scripts.Utils;
using UI_2._0.Popups;
using UnityEngine;
using Zenject;
using InjectAttribute = Zenject.InjectAttribute;

namespace UI_2._0.Popups
{
	public class BuyGenericCurrencyPopupMediator : IMediator, IMailSubscriber<ProductsUpdatedMailMessage>
	{
		[Inject] private BuyGenericCurrencyPopup _view;
		[Inject] private BuyGenericCurrencyData _data;

		public void OnRegister()
		{
			MailMessenger.SubscribeAsDisposable<ProductsUpdatedMailMessage>(this).DisposeWith(_view);
			_view.OnPurchaseClick.MapListener(PurchaseClickHandler).DisposeWith(_view);
			_view.OnWindowInitialized.MapListener(ViewInitiedHandler).DisposeWith(_view);

			// The rows are set only after the listeners above are mapped.
			var viewModel = TransformDataToModel();
			_view.SetData(viewModel);
		}

		private void ViewInitiedHandler()
		{
			var currencyType = Price.CurrencyType.Generic(_data.IapConfig.CurrencyId);
			GenericCurrencySetup setup = new GenericCurrencySetup(currencyType, false, false);
			// Posts one panel setup for this currency, hosted on the popup's dialog, with both
			// flags false.
			var message = new SetupGenericCurrenciesPanelMailMessage(true, new GenericCurrencySetup[] {setup}).SetHost(_view.DialogBehaviourInstance);
			MailMessenger.AddMessageToInbox(message);
		}

		private IList<BuyCurrencyData> TransformDataToModel()
		{
			var result = new List<BuyCurrencyData>();
			var currency = Price.CurrencyType.Generic(_data.IapConfig.CurrencyId);

			// Rows follow config order and share the one currency from CurrencyId; e.g. three IAPs
			// give three rows.
			foreach (var iap in _data.IapConfig.Iaps)
			{
				var buyData = new BuyCurrencyData
				{
					Currency = currency,
					IapIcon = BankDefinition.Instance.GetIconFor(iap.Sku, currency),
					Product = MoneyController.ProductBySku(iap.Sku)
				};
				result.Add(buyData);
			}
			return result;
		}

		private void PurchaseClickHandler(MoneyController.Product selectedProduct)
		{
			// The first two payload fields are empty strings, and only the analytics source is
			// passed.
			ApplicationContext.MoneyController.PurchaseProduct(selectedProduct, new PurchasePayload(string.Empty, string.Empty, _data.AnalitycsSource));
		}

		public void OnRemove()
		{
			_view.DisposeBy();
		}

		public void MailReceived(ProductsUpdatedMailMessage message)
		{
			_view.UpdatePrice();
		}
	}

	public class BuyGenericCurrencyData
	{
		public BankCurrencyDefinition IapConfig;
		public string AnalitycsSource;
	}
}
