/*
 * Tests the billing service through the static OpenIABEventManager events. The constructor
 * subscribes handlers that record failures, purchases and the last inventory, begins the service
 * and loads a two-product list. Dispose ends the service and unsubscribes. The events are static,
 * so handlers left attached would keep receiving events from other tests. A purchase fails with
 * "Need login" within a few frames. A product with a localized price shows that price's text,
 * while one with only a base price shows the price followed by the currency.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using Game.Facebook;
using OnePF;
using UnityEngine;
using Xunit;

namespace Tests.Services
{
	/// <summary>
	/// A purchase through the project's standalone billing service (FacebookIAPService on the
	/// OpenIAB events): the player is never signed in, so the purchase answers unpaid and no
	/// purchase is reported; the inventory it loads from the server's product list is priced in
	/// the player's currency.
	/// </summary>
	[Collection("Engine")]
	public class PurchaseTests : IDisposable
	{
		/// <summary>
		/// Messages from every purchase failure event, in the order they arrive.
		/// </summary>
		private readonly List<string> _failures = new List<string>();
		private readonly List<Purchase> _purchases = new List<Purchase>();
		/// <summary>
		/// Set by the inventory event; stays null until that event is raised.
		/// </summary>
		private Inventory _inventory;
		private readonly FacebookIAPService _service;

		public PurchaseTests()
		{
			EngineLoop.Reset();
			OpenIABEventManager.purchaseFailedEvent += OnFailed;
			OpenIABEventManager.purchaseSucceededEvent += OnPaid;
			OpenIABEventManager.queryInventorySucceededEvent += OnInventory;
			_service = new FacebookIAPService { appDomain = "apps.example" };
			_service.Begin();
			_service.LoadInventory(new ProductListMessage
			{
				baseUri = "https://pay.example/{1}/{0}",
				products = new Collection<ProductMessage>
				{
					new ProductMessage
					{
						// gold_100 has a localized USD price with its own text.
						sku = "gold_100", price = 0.99,
						localizedPrices = new Collection<LocalizedPriceMessage> { new LocalizedPriceMessage { currency = "USD", price = 0.99, priceText = "$0.99" } }
					},
					new ProductMessage { sku = "gold_500", price = 4.99 }
				}
			});
		}

		public void Dispose()
		{
			_service.End();
			OpenIABEventManager.purchaseFailedEvent -= OnFailed;
			OpenIABEventManager.purchaseSucceededEvent -= OnPaid;
			OpenIABEventManager.queryInventorySucceededEvent -= OnInventory;
		}

		private void OnFailed(int code, string message)
		{
			_failures.Add(message);
		}

		private void OnPaid(Purchase purchase)
		{
			_purchases.Add(purchase);
		}

		private void OnInventory(Inventory inventory)
		{
			_inventory = inventory;
		}

		[Fact]
		public void PurchaseWithoutSignInAnswersUnpaid()
		{
			_service.purchaseProduct("gold_100", "request-1");
			// The failure arrives within three frames, not during the call.
			EngineLoop.RunFrames(3);

			Assert.Equal(new[] { "Need login" }, _failures);
			Assert.Empty(_purchases);
		}

		[Fact]
		public void InventoryIsPricedInThePlayersCurrency()
		{
			// No frames are stepped, so the inventory event is raised during queryInventory
			// itself.
			_service.queryInventory(new[] { "gold_100", "gold_500" });

			Assert.NotNull(_inventory);
			var prices = new Dictionary<string, string>();
			foreach (var sku in _inventory.GetAllAvailableSkus())
				prices[sku.Sku] = sku.Price;
			Assert.Equal("$0.99", prices["gold_100"]);
			Assert.Equal("4.99 USD", prices["gold_500"]);
			// No purchase was made, so the inventory holds none.
			Assert.Empty(_inventory.GetAllPurchases());
		}
	}
}
