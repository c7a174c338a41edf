/*
 * Shard shop popup for one shard id. Create stores the id. Start clears the container, creates
 * ItemsCount tiles in loading state, then looks up the shard's SKUs and fills the tiles with
 * matching SHARDS products, cheapest amount first. Tiles that get no product are hidden. Once
 * shown, the popup posts an OptionalResourceMailMessage for the shard's currency.
 */
using System.Collections.Generic;
using System.Linq;
using Game.Core;
using Game.Mail;
using Game.Shards;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class ShardsBankPopup : Window
	{
		private const string PopupPrefabPath = "UI/Popups/Shards/ShardsBankPopup";
		private const string ItemPrefabPath = "UI/Shards/ShardsShopElement";

		/// <summary>
		/// Fixed number of tiles; products beyond this count are never shown.
		/// </summary>
		private const int ItemsCount = 3;

		[SerializeField]
		private HorizontalLayoutGroup _groupContainer;

		private readonly List<ShardsBankElement> _widgets = new List<ShardsBankElement>();
		private string _initialShardId;

		public static ShardsBankPopup Create(string initialShardId)
		{
			var popup = UIUtils.InstantinateElement(PopupPrefabPath);
			var popupComponent = popup.GetComponent<ShardsBankPopup>();
			popupComponent.Setup(initialShardId);
			return popupComponent;
		}

		public void Setup(string initialShardId)
		{
			_initialShardId = initialShardId;
		}

		public override void Start()
		{
			base.Start();

			// Clears the list and destroys any children already in the container (for example ones
			// placed in the prefab) before tiles are created.
			Clear();
			ShardEntityMapInfo shardInfo = PlayerContext.ShardsService.GetShardInfo(_initialShardId);
			var prefab = Resources.Load(ItemPrefabPath) as GameObject;
			for (int i = 0; i < ItemsCount; i++)
			{
				GameObject instance = Object.Instantiate(prefab, _groupContainer.transform);
				// Each instance gets unit scale under the layout group.
				instance.transform.localScale = Vector3.one;
				ShardsBankElement widget = instance.GetComponent<ShardsBankElement>();
				widget.SetLoading(shardInfo);
				_widgets.Add(widget);
			}

			List<string> skus = PlayerContext.ShardsService.GetShardSkus(_initialShardId);
			SetupSkus(skus);
		}

		/// <summary>
		/// Runs each time the window reaches the shown state, posting the shard currency as an
		/// optional resource.
		/// </summary>
		public override void OnStateUpdateToShown()
		{
			base.OnStateUpdateToShown();
			MailMessenger.AddMessageToInbox(
					new OptionalResourceMailMessage(new []{Price.CurrencyType.Generic(_initialShardId)}));
		}

		private void SetupSkus(List<string> skus)
		{
			List<MoneyController.Product> products = MoneyController.ProductsByType("SHARDS");
			// Keeps only products whose SKU belongs to this shard and sorts them by amount;
			// amounts 100, 10 and 50 give tiles in the order 10, 50, 100.
			List<MoneyController.Product> sorted = products.Where(x => skus.Contains(x.Sku)).OrderBy(x => x.Amount).ToList();
			for (int i = 0; i < _widgets.Count; i++)
			{
				MoneyController.Product product = sorted.GetElementOrDefault(i);
				ShardsBankElement widget = _widgets[i];
				// A null product means no product for this slot, and the tile is hidden.
				if (product != null)
				{
					widget.Setup(product);
				}
				else
				{
					widget.gameObject.SetActive(false);
				}
			}
		}

		private void Clear()
		{
			_widgets.Clear();
			_groupContainer.transform.DestroyAllChilds();
		}
	}
}
