/*
 * Confirms a finished purchase by showing the bought amount of a currency and the product's icon,
 * with OK and close both closing the window. Create instantiates the prefab and runs Setup right
 * away. Setup shows the Image icon chosen by the product's Sku and hides the raw icon. Calling
 * SetRawIcon afterwards swaps to a texture instead.
 */
using Solvovel.App.Components.Links;
using Game.Core;
using Game.Localization;
using GameUI;
using Solvovel.App.Components.Links.Common;
using UI_2._0;
using UnityEngine;
using UnityEngine.UI;
using Solvovel.App.Utils.DisposableManagement;
using Solvovel.App.Utils.Extensions;
using Definitions;
using Solvovel.App.Utils;

namespace UI_2._0.Popups
{
    public class GenericCurrencyPurchasedPopup : Window
    {
		private readonly LinkNode _ = new LinkNode();

		private Image Icon => _.GetComponent<Image>("#icon");
		private RawImage RawIcon => _.GetComponent<RawImage>("#raw-icon");
		private CurrencyItemRenderer Reward => _.RequireLinks<CurrencyItemRenderer>("#reward");
		private Button OkButton => _.GetComponent<Button>("#ok-button");
		private Button CloseButton => _.GetComponent<Button>("#close-button");

		public static GenericCurrencyPurchasedPopup Create(MoneyController.Product product, Price.CurrencyType currency)
		{
			var winInstance = UIUtils.InstantinateElement("UI/Popups/GenericCurrencyPurchasedPopup");
			var window = winInstance.GetComponent<GenericCurrencyPurchasedPopup>();
			window.Setup(product, currency);
			return window;
		}

		protected override void Awake()
		{
			base.Awake();

			// Link lookups resolve under this window, so this must come before the button lookups
			// below.
			_.SetRoot(transform);

			CloseButton.onClick.MapListener(Close).DisposeWith(this);
			OkButton.onClick.MapListener(Close).DisposeWith(this);
		}

		private void Setup(MoneyController.Product product, Price.CurrencyType currency)
		{
			// A null product leaves every widget as it was in the prefab.
			if (product == null)
			{
				return;
			}

			Reward.SetData(new CurrencyCount(currency, product.Amount));

			ChangeIconById.Change(product.Sku, Icon.gameObject);

			RawIcon.TrySetActive(false);
		}

		public void SetRawIcon(Texture texture)
		{
			// Hides the Image and shows the RawImage, undoing Setup's choice; call it after
			// Create.
			Icon.TrySetActive(false);
			RawIcon.TrySetActive(true);
			RawIcon.texture = texture;
		}
    }
}
