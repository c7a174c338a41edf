/*
 * One shop tile selling a shard product. The owning popup calls SetLoading to show the shard's
 * name and sprite with spinners and a disabled button. Setup then fills in the SKU, amount and
 * localized price and enables the button. A click starts a purchase tagged with the current screen
 * type. While enabled, the tile listens for InAppPurchaseFinished and returns its button to idle
 * when the finished product's SKU matches its own.
 */
using Game.Core;
using Game.Mail;
using Game.Shards;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class ShardsBankElement : MonoBehaviour, IMailSubscriber<InAppPurchaseFinished>
	{
		private const string CountPrefix = "x ";

		[SerializeField]
		private Button _buyButton;
		[SerializeField]
		private Image _robotImage;

		[Header("Text Fields")]
		[SerializeField]
		private Text _priceText;
		[SerializeField]
		private Text _countText;
		[SerializeField]
		private Text _nameText;

		[Header("Wait Animators")]
		[SerializeField]
		private Animator _waitForResponseAnimator;
		[SerializeField]
		private Animator _waitForCountAnimator;

		/// <summary>
		/// Stays null until Setup runs, so purchase messages can't match a tile that is still
		/// loading.
		/// </summary>
		private string _sku;

		/// <summary>
		/// The subscription follows the enabled state, so hidden tiles ignore purchase results.
		/// </summary>
		private void OnEnable()
		{
			MailMessenger.Subscribe<InAppPurchaseFinished>(this);
		}

		private void OnDisable()
		{
			MailMessenger.Unsubscribe<InAppPurchaseFinished>(this);
		}

		public void SetLoading(ShardEntityMapInfo shard)
		{
			PlayerContext.ShardsService.SetShardLocalizedName(_nameText, shard);
			PlayerContext.ShardsService.SetSpriteForShard(shard, _robotImage.gameObject);
			// The text is cleared so stale values don't show while the product is still loading.
			_countText.text = string.Empty;
			_priceText.text = string.Empty;
			SetProductWaiting();
		}
		
		public void Setup(MoneyController.Product product)
		{
			_sku = product.Sku;
			// For example, an amount of 50 is shown as "x 50".
			_countText.text = CountPrefix + product.Amount;
			_priceText.text = product.LocalizedPrice;
			SetProductLoaded();
		}

		public void OnPurchaseClicked()
		{
			string source = GetPayloadSource();
			ApplicationContext.MoneyController.PurchaseProduct(
					MoneyController.ProductBySku(_sku),
					new PurchasePayload(string.Empty, string.Empty, source));
		}

		public void MailReceived(InAppPurchaseFinished message)
		{
			// Finished purchases for other products, or with no product, leave this tile
			// unchanged.
			if (message.Product != null 
				&& message.Product.Sku == _sku)
			{
				SetButtonIdle();
			}
		}

		private void SetProductWaiting()
		{
			_waitForCountAnimator.gameObject.SetActive(true);
			_waitForCountAnimator.StartPlayback();
			SetButtonWaiting();
		}

		private void SetProductLoaded()
		{
			_waitForCountAnimator.gameObject.SetActive(false);
			SetButtonIdle();
		}

		private void SetButtonWaiting()
		{
			_waitForResponseAnimator.gameObject.SetActive(true);
			_waitForResponseAnimator.StartPlayback();
			_buyButton.enabled = false;
		}

		private void SetButtonIdle()
		{
			_waitForResponseAnimator.gameObject.SetActive(false);
			_buyButton.enabled = true;
		}

		private string GetPayloadSource()
		{
			var currentScreenType = MenuContext.CoreGameUI.UIRoot.ScreensManager.GetCurrentScreenType();
			// When no screen is current, the purchase source is an empty string.
			string screenTypeString = currentScreenType.HasValue ? currentScreenType.ToString() : string.Empty;
			return screenTypeString;
		}
	}
}
