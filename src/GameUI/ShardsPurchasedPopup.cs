/*
 * Confirms a finished shard purchase. Create checks that the product is not null and that its SKU
 * maps to a shard. Otherwise it logs an error and shows nothing, and it returns no instance.
 * OnShow shows the bought amount and the shard's sprite, then posts the shard currency as an
 * optional resource.
 */
using Game.Core;
using Game.Mail;
using Game.Shards;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class ShardsPurchasedPopup : Window
	{
		private const string PopupPrefabPath = "UI/Popups/Shards/ShardsPurchasedPopup";
		
		[SerializeField]
		private Text _itemCountText;
		
		[SerializeField]
		private Image _itemImage;

		private MoneyController.Product _product;
		private ShardSkuMapInfo _skuInfo;
		
		public static void Create(MoneyController.Product product)
		{
			if (product == null)
			{
				Debug.LogError("Null product passed to ShardsPurchased popup");
				return;
			}

			// The SKU is mapped to a shard id, which SetupShard later uses for the sprite and the
			// currency.
			ShardSkuMapInfo skuInfo = PlayerContext.ShardsService.GetShardBySku(product.Sku);
			if (skuInfo == null)
			{
				Debug.LogError($"Unsupported shard product passed to ShardsPurchased popup: {product.Sku}");
				return;
			}

			var popup = UIUtils.InstantinateElement(PopupPrefabPath);
			var popupComponent = popup.GetComponent<ShardsPurchasedPopup>();
			popupComponent.Setup(product, skuInfo);
		}

		public void Setup(MoneyController.Product product, ShardSkuMapInfo skuInfo)
		{
			_product = product;
			_skuInfo = skuInfo;
		}

		public override void OnShow()
		{
			base.OnShow();

			// The image is hidden and its sprite cleared before the shard sprite is set, so an old
			// sprite doesn't show.
			_itemImage.gameObject.SetActive(false);
			_itemImage.sprite = null;
			SetupShard();
		}

		private void SetupShard()
		{
			// Shows the raw product amount, without the "x " prefix that the bank tiles use.
			_itemCountText.text = _product.Amount.ToString();
			ShardEntityMapInfo shard = PlayerContext.ShardsService.GetShardInfo(_skuInfo.ShardId);
			_itemImage.gameObject.SetActive(true);
			PlayerContext.ShardsService.SetSpriteForShard(shard, _itemImage.gameObject);
			MailMessenger.AddMessageToInbox(
					new OptionalResourceMailMessage(new []{Price.CurrencyType.Generic(_skuInfo.ShardId)}));
		}
	}
}
