/*
 * Connects the in-app store billing library to the game server and the player's wallet. It builds
 * a product catalogue, asks the store for prices and owned purchases, registers each store
 * purchase with the server, and applies the rewards the server returns. Begin hooks the billing
 * events and player loading; once the player loads, initialize fills AllProducts and starts
 * billing, and the supported event starts an inventory query. A successful query copies store
 * prices into the catalogue, rebuilds AccountProducts and passes every owned purchase to
 * ProcessPurchase, which posts it to the server and, on success, consumes it, shows or queues a
 * popup and applies the reward. Per-SKU purchase payloads and a payment counter are kept in
 * PlayerPrefs so they survive restarts, and the class also fetches and caches hard-currency costs
 * for the silver and influence bank options.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Chest;
using Definitions;
using Game.Core;
using Game.Localization;
using Game.Mail;
using GameUI;
using JetBrains.Annotations;
using MVCS.Services.Happenings;
using MVCS.Services.Happenings.Containers;
using OnePF;
using Scripts.Utils;
using UI_2._0.Popups;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Gets promo-finished, screen-changed and player-reload mail through the three subscriber
/// interfaces, and app pause and resume through the MailReceived(AppPauseMessage) override.
/// </summary>
public class MoneyController : PausableController, IMailSubscriber<PromoFinishedMailMessage>, IMailSubscriber<ScreenChangedMessage>, IMailSubscriber<PlayerReloadMailMessage>
{
	/// <summary>
	/// Catalogue entry shared by reference between AllProducts and AccountProducts, so store data
	/// written into an entry shows up in both lists and in every earlier lookup result.
	/// </summary>
	public class Product
	{
		public string Sku;
		public string Group = string.Empty;
		public string Type;
		/// <summary>
		/// Shown until a store inventory query or CreateProduct writes a real price string.
		/// </summary>
		public string LocalizedPrice = "???";

		public int Amount;
		public float Price;

		/// <summary>
		/// Set from the server product list; Available needs this false and AvailableFromStore
		/// true, so a product the store confirmed can still be hidden by the server.
		/// </summary>
		public bool DisabledByServer;
		public bool AvailableFromStore;

		public string CountryCode = string.Empty;
		public string CurrencyCode = string.Empty;

		public bool Available
		{
			get { return !DisabledByServer && AvailableFromStore; }
		}
	}

	/// <summary>
	/// Reported in InAppPurchaseFinished: Canceled for failure code -1005, OpenIab for other store
	/// failures, ValidationFailure and Forbidden for server registration failures,
	/// BillingNotSupported when a purchase is tried before billing is ready, and AlreadyOwn for
	/// code 7.
	/// </summary>
	public enum PurchaseResult
	{
		Canceled,
		OpenIab,
		ValidationFailure,
		Forbidden,
		Cheat,
		BillingNotSupported,

		Success,
		AlreadyOwn
	}

	#region Predefined Data
	/// <summary>
	/// Purchases registered while no UI screen was current; their popups are shown in purchase
	/// order when the Garage screen next opens.
	/// </summary>
	[UsedImplicitly]
	private readonly Queue<SavedProduct> _savedProducts = new Queue<SavedProduct>();

	private struct SavedProduct
	{
		public Product product;
		public VerifyPurchaseResponse response;
	}

	/// <summary>
	/// Handed to OpenIAB in initialize as the key for the Google store.
	/// </summary>
	protected static string GooglePubKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	#endregion

	#region Data

	/// <summary>
	/// Whole catalogue, from either the legacy table or the server list; static so ProductBySku and
	/// the other static lookups work without an instance.
	/// </summary>
	private static readonly List<Product> AllProducts = new List<Product>();
	/// <summary>
	/// Subset of AllProducts that matches the active group, rebuilt by FillAccountProducts;
	/// ProductsByType reads only this list.
	/// </summary>
	private static readonly List<Product> AccountProducts = new List<Product>();

	/// <summary>
	/// Linear scan that returns the first match or null. The legacy table lists the drone SKU three
	/// times, at 17.99, 17.99 and 80, so lookups and store updates only ever reach the first of
	/// these entries.
	/// </summary>
	public static Product ProductBySku(string sku)
	{
		foreach (var product in AllProducts)
		{
			if (product.Sku == sku)
			{
				return product;
			}
		}
		return null;
	}

	/// <summary>
	/// Result keeps the order of skuList; SKUs with no catalogue entry are dropped without notice,
	/// and an empty input gives an empty list.
	/// </summary>
	public static List<Product> GetProductsBySku(List<string> skuList)
	{
		var products = new List<Product>();

		for (int i = 0; i < skuList.Count; i++)
		{
			var sku = skuList[i];

			var p = ProductBySku(sku);
			if (p != null)
			{
				products.Add(p);
			}
		}

		return products;
	}

	/// <summary>
	/// Reads AccountProducts, not AllProducts, so the result is empty until FillAccountProducts has
	/// run, and products outside the active group are never returned.
	/// </summary>
	public static List<Product> ProductsByType(string type)
	{
		var products = new List<Product>(AccountProducts.Count);
		foreach (var p in AccountProducts)
		{
			if (p.Type == type)
			{
				products.Add(p);
			}
		}
		return products;
	}

	/// <summary>
	/// Used only when the server flag useLegacyProducts is set. Prices here hold until a store
	/// query overwrites them. Silver and influence entries have no price and an empty Group, so
	/// they match AnyGroup and are kept for every group.
	/// </summary>
	private static readonly List<Product> PredefinedProducts = new List<Product>
	{
		new Product {Sku="gold_100_for_99c.com.solvovel.wwr",               Group="A",   Type="GOLD",                  Amount=100,      Price=0.99f,        LocalizedPrice="0.99 USD"},
		new Product {Sku="gold_500_for_499c.com.solvovel.wwr",              Group="A",   Type="GOLD",                  Amount=500,      Price=4.99f,        LocalizedPrice="4.99 USD"},
		new Product {Sku="gold_1200_for_999c.com.solvovel.wwr",             Group="A",   Type="GOLD",                  Amount=1200,     Price=9.99f,        LocalizedPrice="9.99 USD"},
		new Product {Sku="gold_2500_for_1999c.com.solvovel.wwr",            Group="A",   Type="GOLD",                  Amount=2500,     Price=19.99f,       LocalizedPrice="19.99 USD"},
		new Product {Sku="gold_6500_for_4999c.com.solvovel.wwr",            Group="A",   Type="GOLD",                  Amount=6500,     Price=49.99f,       LocalizedPrice="49.99 USD"},
		new Product {Sku="gold_14000_for_9999c.com.solvovel.wwr",           Group="A",   Type="GOLD",                  Amount=14000,    Price=99.99f,       LocalizedPrice="99.99 USD"},
		new Product {Sku="premium_for_499c.com.solvovel.wwr",               Group="A",   Type="PREMIUM",               Amount=1,        Price=4.99f,        LocalizedPrice="4.99 USD"},
		new Product {Sku="premium_for_999c.com.solvovel.wwr",               Group="A",   Type="PREMIUM",               Amount=2,        Price=9.99f,        LocalizedPrice="9.99 USD"},

        new Product {Sku="clanmate_gold_100_for_99c.com.solvovel.wwr",      Group="A",   Type="CLANMATE_GOLD",         Amount=100,      Price=0.99f,        LocalizedPrice="0.99 USD"},
		new Product {Sku="clanmate_gold_500_for_499c.com.solvovel.wwr",     Group="A",   Type="CLANMATE_GOLD",         Amount=500,      Price=4.99f,        LocalizedPrice="4.99 USD"},
		new Product {Sku="clanmate_gold_1200_for_999c.com.solvovel.wwr",    Group="A",   Type="CLANMATE_GOLD",         Amount=1200,     Price=9.99f,        LocalizedPrice="9.99 USD"},
		new Product {Sku="clanmate_gold_2500_for_1999c.com.solvovel.wwr",   Group="A",   Type="CLANMATE_GOLD",         Amount=2500,     Price=19.99f,       LocalizedPrice="19.99 USD"},
		new Product {Sku="clanmate_gold_6500_for_4999c.com.solvovel.wwr",   Group="A",   Type="CLANMATE_GOLD",         Amount=6500,     Price=49.99f,       LocalizedPrice="49.99 USD"},
		new Product {Sku="clanmate_gold_14000_for_9999c.com.solvovel.wwr",  Group="A",   Type="CLANMATE_GOLD",         Amount=14000,    Price=99.99f,       LocalizedPrice="99.99 USD"},
		new Product {Sku="clanmate_premium_for_499c.com.solvovel.wwr",      Group="A",   Type="CLANMATE_PREMIUM",      Amount=1,        Price=4.99f,        LocalizedPrice="4.99 USD"},

		new Product {Sku="pack_resources_for_499c.com.solvovel.wwr",        Group="A",   Type="STARTER_PACK",          Amount=1,        Price=4.99f,        LocalizedPrice="4.99 USD"},
		new Product {Sku="goldminer_for_399c.com.solvovel.wwr",             Group="A",   Type="STARTER_PACK",          Amount=1,        Price=3.99f,        LocalizedPrice="3.99 USD"},
		new Product {Sku="pack_robot_for_499c.com.solvovel.wwr",            Group="A",   Type="STARTER_PACK",          Amount=1,        Price=4.99f,        LocalizedPrice="4.99 USD"},

		new Product {Sku="resource_cost_for_2449c.com.solvovel.wwr",        Group="A",   Type="FAKE",                  Amount=1,        Price=24.49f,       LocalizedPrice="24.49 USD"},
		new Product {Sku="drone_cost_for_1799c.com.solvovel.wwr",           Group="A",   Type="FAKE",                  Amount=1,        Price=17.99f,       LocalizedPrice="17.99 USD"},

		new Product {Sku="silver_500000",Type="SILVER" ,Amount=500000 , Group = string.Empty},
		new Product {Sku="silver_1500000",Type="SILVER" ,Amount=1500000 , Group = string.Empty},
		new Product {Sku="silver_5000000",Type="SILVER" ,Amount=5000000 , Group = string.Empty},
		new Product {Sku="silver_15000000",Type="SILVER" ,Amount=15000000 , Group = string.Empty},
		new Product {Sku="silver_50000000",Type="SILVER" ,Amount=50000000 , Group = string.Empty},

		new Product {Sku="fury_cost_for_3999c.com.solvovel.wwr",            Group="A",   Type="FAKE",                  Amount=1,        Price=39.99f,       LocalizedPrice="39.99 USD"},

		new Product {Sku="promo_orkan_for_699c.com.solvovel.wwr",           Group="A",   Type="PROMO",                 Amount=1,        Price=6.99f,        LocalizedPrice="6.99 USD"},
		new Product {Sku="promo_rogatka_for_1399c.com.solvovel.wwr",        Group="A",   Type="PROMO",                 Amount=1,        Price=13.99f,       LocalizedPrice="13.99 USD"},
		new Product {Sku="promo_fury_for_2799c.com.solvovel.wwr",           Group="A",   Type="PROMO",                 Amount=1,        Price=27.99f,       LocalizedPrice="27.99 USD"},

        // july promo
		new Product {Sku="magnum_cost_for_899c.com.solvovel.wwr",           Group="A",   Type="FAKE",                  Amount=1,        Price=8.99f,        LocalizedPrice="8.99 USD"},
		new Product {Sku="drone_cost_for_1799c.com.solvovel.wwr",           Group="A",   Type="FAKE",                  Amount=1,        Price=17.99f,       LocalizedPrice="17.99 USD"},
		new Product {Sku="patton_cost_for_250c.com.solvovel.wwr",           Group="A",   Type="FAKE",                  Amount=1,        Price=2.50f,        LocalizedPrice="2.5 USD"},

	    new Product {Sku = "promo_magnum_left_for_99c.com.solvovel.wwr",    Group = "A", Type = "PROMO",               Amount = 1,      Price = 0.99f,      LocalizedPrice="0.99 USD"},
		new Product {Sku="promo_stalker_for_99c.com.solvovel.wwr",          Group="A",   Type="PROMO",                 Amount=1,        Price=0.99f,        LocalizedPrice="0.99 USD"},
		new Product {Sku="promo_patton_for_15c.com.solvovel.wwr",           Group="A",   Type="PROMO",                 Amount=1,        Price=0.15f,        LocalizedPrice="0.15 USD"},

        // halloween event promo
        new Product {Sku="few_pumpkins.com.solvovel.wwr",                   Group="A",   Type="PUMPKIN",               Amount=100,      Price=0.99f,        LocalizedPrice="0.99 USD"},
        new Product {Sku="load_of_pumpkins.com.solvovel.wwr",               Group="A",   Type="PUMPKIN",               Amount=2500,     Price=19.99f,       LocalizedPrice="19.99 USD"},

		// christmas event promo
		new Product {Sku="tulumbas_cost.com.solvovel.wwr",				Group="A",   Type="FAKE",                  Amount=1,        Price=2.17f,        LocalizedPrice="2.17 USD"},
		new Product {Sku="griffin_cost.com.solvovel.wwr",				Group="A",   Type="FAKE",                  Amount=1,        Price=7.5f,        	 LocalizedPrice="7.5 USD"},
		new Product {Sku="taran_cost.com.solvovel.wwr",					Group="A",   Type="FAKE",                  Amount=1,        Price=38.4f,        LocalizedPrice="38.4 USD"},
		new Product {Sku="promo_tulumbas.com.solvovel.wwr",           Group="A",   Type="PROMO",                 Amount=1,        Price=0.99f,        LocalizedPrice="0.99 USD"},
		new Product {Sku="promo_griffin.com.solvovel.wwr",            Group="A",   Type="PROMO",                 Amount=1,        Price=5.99f,        LocalizedPrice="5.99 USD"},
		new Product {Sku="promo_taran.com.solvovel.wwr",           	Group="A",   Type="PROMO",                 Amount=1,        Price=23.99f,        LocalizedPrice="23.99 USD"},

		//easter event promo
		new Product {Sku="pinata_cost.com.solvovel.wwr",				 	Group="A",   Type="FAKE",                  Amount=1,        Price=1.99f, 		 LocalizedPrice="1.99 USD"},
		new Product {Sku="orkan_cost.com.solvovel.wwr",				 	Group="A",   Type="FAKE",                  Amount=1,        Price=9.99f, 		 LocalizedPrice="9.99 USD"},
		new Product {Sku="rhino_cost.com.solvovel.wwr",					Group="A",   Type="FAKE",                  Amount=1,        Price=159.99f, 		 LocalizedPrice="159.99 USD"},

		new Product {Sku="promo_pinata.com.solvovel.wwr",				Group="A",   Type="PROMO",                 Amount=1,        Price=0.99f,        LocalizedPrice="0.99 USD"},
		new Product {Sku="promo_orkan.com.solvovel.wwr",				 	Group="A",   Type="PROMO",                 Amount=1,        Price=6.99f,        LocalizedPrice="6.99 USD"},
		new Product {Sku="promo_rhino.com.solvovel.wwr",					Group="A",   Type="PROMO",                 Amount=1,        Price=63.99f,        LocalizedPrice="63.99 USD"},
		
		// NY snowflakes promo
		new Product {Sku="flakes_smallest_amount.com.solvovel.wwr",		Group="A",   Type="SNOWFLAKE",             Amount=100,      Price=.99f,        LocalizedPrice="0.99 USD" },
		new Product {Sku="flakes_small_amount.com.solvovel.wwr",			Group="A",   Type="SNOWFLAKE",             Amount=2300,      Price=19.99f,       LocalizedPrice="19.99 USD"},
		new Product {Sku="flakes_largest_amount.com.solvovel.wwr",		Group="A",   Type="SNOWFLAKE",             Amount=13000,    Price=99.99f,       LocalizedPrice="99.99 USD" },

		new Product {Sku="flakes_for_clanmate_small_amount.com.solvovel.wwr",	Group="A",   Type="CLANMATE_SNOWFLAKE",             Amount=120,      Price=.99f,        LocalizedPrice="0.99 USD" },
		new Product {Sku="flakes_for_clanmate_medium_amount.com.solvovel.wwr",	Group="A",   Type="CLANMATE_SNOWFLAKE",             Amount=2700,      Price=19.99f,       LocalizedPrice="19.99 USD"},
		new Product {Sku="flakes_for_clanmate_large_amount.com.solvovel.wwr",	Group="A",   Type="CLANMATE_SNOWFLAKE",             Amount=15000,    Price=99.99f,       LocalizedPrice="99.99 USD" },


		// Lunar New Year Holiday Promo 
		new Product {Sku="coins_small_amount.com.solvovel.wwr",			Group="A",   Type="LUNAR_COIN",             		 Amount=100,		Price=0.99f,        LocalizedPrice="0.99 USD" },
		new Product {Sku="coins_medium_amount.com.solvovel.wwr",			Group="A",   Type="LUNAR_COIN",             		 Amount=1150,       Price=9.99f,       	LocalizedPrice="9.99 USD"},
		new Product {Sku="coins_large_amount.com.solvovel.wwr",			Group="A",   Type="LUNAR_COIN",             		 Amount=13000,      Price=99.99f,       LocalizedPrice="99.99 USD" },

		new Product {Sku="coins_for_clanmate_small_amount.com.solvovel.wwr",	Group="A",   Type="CLANMATE_LUNAR_COIN",             		 Amount=120,		Price=0.99f,        LocalizedPrice="0.99 USD" },
		new Product {Sku="coins_for_clanmate_medium_amount.com.solvovel.wwr",Group="A",   Type="CLANMATE_LUNAR_COIN",             		 Amount=1350,       Price=9.99f,       	LocalizedPrice="9.99 USD"},
		new Product {Sku="coins_for_clanmate_large_amount.com.solvovel.wwr",Group="A",   Type="CLANMATE_LUNAR_COIN",             		 Amount=15000,      Price=99.99f,       LocalizedPrice="99.99 USD" },

		// July 4th Promo
		new Product {Sku="thunder_cost.com.solvovel.wwr",				Group="A",   Type="FAKE",                  Amount=1,        Price=2.90f, 		 LocalizedPrice="2.9 USD"},
		new Product {Sku="drone_cost_for_1799c.com.solvovel.wwr",		Group="A",   Type="FAKE",                  Amount=1,        Price=80.00f, 		 LocalizedPrice="80 USD"},
		new Product {Sku="carnage_cost.com.solvovel.wwr",				Group="A",   Type="FAKE",                  Amount=1,        Price=140.00f, 	    LocalizedPrice="140 USD"},

		new Product {Sku="promo_thunder.com.solvovel.wwr",				Group="A",   Type="PROMO",                 Amount=1,        Price=.99f,        LocalizedPrice="0.99 USD"},
		new Product {Sku="promo_trident.com.solvovel.wwr",				Group="A",   Type="PROMO",                 Amount=1,        Price=15.99f,        LocalizedPrice="15.99 USD"},
		new Product {Sku="promo_carnage.com.solvovel.wwr",				Group="A",   Type="PROMO",                 Amount=1,        Price=25.99f,        LocalizedPrice="25.99 USD"},

		new Product {Sku="influence_510",Type="INFLUENCE" ,Amount=510, Group = string.Empty},
		new Product {Sku="influence_1800",Type="INFLUENCE" ,Amount=1800, Group = string.Empty},
		new Product {Sku="influence_5200",Type="INFLUENCE" ,Amount=5200 , Group = string.Empty},
		new Product {Sku="influence_18500",Type="INFLUENCE" ,Amount=18500 , Group = string.Empty},
		
	};
	#endregion

	/// <summary>
	/// Clears first so repeated calls do not duplicate entries.
	/// </summary>
	private void FillAllProducts()
	{
		AllProducts.Clear();

		// Legacy mode adds the same static Product objects on every refill, so store data and
		// AvailableFromStore carry over. Server mode builds fresh objects each time, which start
		// unavailable until the next store query.
		if (Player.serverCustomParamsData.useLegacyProducts)
		{
			AllProducts.AddRange(PredefinedProducts);
		}
		else
		{
			foreach (var productMessage in Player.products)
			{
				AllProducts.Add(CreateProduct(productMessage));
			}
		}
	}

	/// <summary>
	/// Group is always empty, so server products match AnyGroup and always pass the
	/// FillAccountProducts filter. The price string uses two decimals: a price of 5 gives "5.00
	/// USD" and 4.99 gives "4.99 USD".
	/// </summary>
	private static Product CreateProduct(ProductLiteMessage product)
	{
		return new Product
		{
			Sku = product.sku,
			Type = product.productType,
			Amount = product.amount,
			Price = (float)product.price,
			Group = string.Empty,
			DisabledByServer = product.disabledByServer,
			LocalizedPrice = string.Format("{0:0.00} USD", product.price)
		};
	}

	/// <summary>
	/// Marks every product as sold by the store without asking it, which makes Available depend
	/// only on the server flag.
	/// </summary>
	private void FillAllProductAndMarkAllAsAvailableFromStore()
	{
		FillAllProducts();
		AllProducts.ForEach(p => p.AvailableFromStore = true);
	}

	/// <summary>
	/// Keeps products whose Group equals the argument or is empty. With the default "A" that means
	/// every legacy group-A entry plus all ungrouped ones. It then posts ProductsUpdatedMailMessage
	/// so listeners can rebind to the new list.
	/// </summary>
	private void FillAccountProducts(string @group = ReferenceGroup)
	{
		AccountProducts.Clear();
		foreach (var product in AllProducts)
		{
			if (product.Group.Equals(group) || product.Group.Equals(AnyGroup))
			{
				AccountProducts.Add(product);
			}
		}
		MailMessenger.AddMessageToInbox(new ProductsUpdatedMailMessage());
	}

	/// <summary>
	/// A group-A product is its own reference. Otherwise the method returns the first group-A
	/// product with the same Type and Amount, for example a GOLD 500 product from another group
	/// maps to the group-A GOLD 500 entry. It returns null when there is none, which is always the
	/// case for server-built products because their Group is empty.
	/// </summary>
	public static Product FindReferenceProductFor(Product product)
	{
		if (product.Group.Equals(ReferenceGroup))
		{
			return product;
		}

		foreach (var p in AllProducts)
		{
			if (p.Type == product.Type && p.Amount == product.Amount && p.Group.Equals(ReferenceGroup))
			{
				return p;
			}
		}

		return null;
	}

	#region Bank related options (SC, Influence, etc)
	/// <summary>
	/// Set true only when a CacheConversionCost chain has run to its end.
	/// </summary>
	private bool _isSCConverUpToDate;
	public bool isSCConverUpToDate { get { return _isSCConverUpToDate; } }
	/// <summary>
	/// Maps a silver amount to its hard-currency cost; stays null until the first full chain stores
	/// it.
	/// </summary>
	private Dictionary<int, int> _scConvesionCost;
	public Dictionary<int, int> scConvesionCost { get { return _scConvesionCost; } }
	/// <summary>
	/// Maps an influence amount to its hard-currency cost; filled once by
	/// UpdateInfluenceConversionCost and reused on later calls.
	/// </summary>
	private Dictionary<int, int> _influenceConvesionCost;
	#endregion

	#region BillingEvents

	/// <summary>
	/// Ends the initialization phase, marks billing ready for PurchaseProduct, and starts the first
	/// inventory query, which also delivers any purchases left unregistered.
	/// </summary>
	private void OnBillingSupported()
	{
        initialization = false;
	    supported = true;
		MailMessenger.AddMessageToInbox(new BillingSupportedMailMessage());
		QueryInventory();
	}

	private void QueryInventory()
	{
		// Only the inventory success and failure handlers clear this flag, so while a query is
		// outstanding, extra requests from resume, purchases or code 7 are dropped.
		if(_queryInventoryInProgress) return;
		_queryInventoryInProgress = true;

		// Every catalogue SKU is sent, including silver and influence entries that the store may
		// not list.
		var skus = new string[AllProducts.Count];
		for (int i = 0; i < AllProducts.Count; ++i)
		{
			skus[i] = AllProducts[i].Sku;
		}

		OpenIAB.queryInventory(skus);
	}

	/// <summary>
	/// Clearing initialization lets a later player load call initialize again, because it only
	/// returns early while supported or initialization is true.
	/// </summary>
	private void OnBillingNotSupported(string msg)
	{
		initialization = false;
	    supported = false;
	}

    /// <summary>
    /// Runs on every successful query, copying store data into matching products and then handing
    /// each unconsumed purchase to ProcessPurchase.
    /// </summary>
    private void OnQueryInventorySucceeded(Inventory inventory)
	{
		_queryInventoryInProgress = false;

        var purchases = inventory.GetAllPurchases();
        var skus = inventory.GetAllAvailableSkus();
	    foreach (var skuDetails in skus)
	    {
		    var product = ProductBySku(skuDetails.Sku);
            
            // SKUs the store offers but the catalogue lacks are ignored.
            if (product == null)
            {
                continue;
            }

	        product.AvailableFromStore = true;
            product.LocalizedPrice = skuDetails.Price;
			product.CountryCode = skuDetails.CountryCode;
			product.CurrencyCode = skuDetails.CurrencyCode;
            // TryParse uses the current culture and sets Price to 0 when the text cannot be
            // parsed; it does not keep the earlier price.
            float.TryParse(skuDetails.PriceValue, out product.Price);
	    }

        // Rebuilds the account list with the default group before purchases are processed, so
        // price updates reach listeners first.
        FillAccountProducts();

		if(purchases.Count > 0)
		{
			// The store keeps purchases that are not consumed, so any purchase whose earlier
			// registration failed, or that finished while the app was away, is sent to the server
			// again here.
			foreach(Purchase p in purchases)
			{
				ProcessPurchase(p);
			}
		}

	}

	private void OnQueryInventoryFailed(string msg)
	{
		_queryInventoryInProgress = false;
	}

    /// <summary>
    /// A fresh purchase is not handled directly. The follow-up inventory query reports it as an
    /// owned purchase, so new and pending purchases take the same ProcessPurchase path.
    /// </summary>
    private void OnPurchaseSucceded(Purchase purchase)
    {
		QueryInventory();
    }

    private void ProcessPurchase(Purchase purchase)
    {
		var p = ProductBySku(purchase.Sku);
	    // Code -1 has no special case in OnPurchaseFailed, so it ends in the generic error popup
	    // with result OpenIab.
	    if (p == null)
	    {
		    OnPurchaseFailed(-1, Localization.GetText("Product not found", true));
		    return;
	    }

        ShowLoadingSplash();

		// Reads the payload PurchaseProduct saved for this SKU; a purchase with no saved payload
		// gets an empty PurchasePayload.
		var payload = GetPayloadFor(p.Sku);
        var orderId = purchase.OrderId;
	    var signature = purchase.Signature;
	    var json = purchase.OriginalJson;
	    var sku = purchase.Sku;

        Action<VerifyPurchaseResponse> okAction = (vpr) => OnPurcaseRegisterSuccess(p, purchase, vpr);
        ErrorCallback errorAction = (errCode, rerr, emsg) => OnPurcaseRegisterFailed(p, purchase, RestClientUtils.GetFailInfo(errCode, rerr, emsg));
        // The server gets the raw store JSON and signature and does the verification, since
        // initialize turns off on-device checks. The holder is kept so End can release the pending
        // request.
        _registerHolder = RestApiClient.PurchaseResource.Register(json, signature, AbstractResource.Store, payload, orderId, sku, okAction, errorAction);
    }

    private Holder _registerHolder;
    private Holder _festivalCompensationHolder;
    private Holder _initPurchaseHolder;

    /// <summary>
    /// Runs once the server has accepted the purchase.
    /// </summary>
    private void OnPurcaseRegisterSuccess(Product p, Purchase purchase, VerifyPurchaseResponse vpr)
	{
		_registerHolder = null;
        // Persisted count, so TrackFirstPayment fires only when it first reaches 1 on this device.
        PaymentsCount++;

		// The payload is read before RemovePayloadFor deletes it, because the battle id, analytics
		// payload and source are still needed below.
		var payload = GetPayloadFor(p.Sku);
		if (!string.IsNullOrEmpty(payload.BattleId))
		{
			ApplicationContext.RuntimeStorageService.PremiumBoughtBattleId = payload.BattleId;
		}
		RemovePayloadFor(purchase.Sku);
		// Consuming only after the server accepted the purchase means a failed registration leaves
		// it in the store inventory to be retried on the next query.
		OpenIAB.consumeProduct(purchase);
		AnalyticsUtils.TrackAppStorePayment(p, purchase, payload.AnalyticsPayload, payload.Source);

        if (PaymentsCount == 1)
        {
            AnalyticsUtils.TrackFirstPayment();
        }

        if (vpr.deltaHard > 0)
        {
            AnalyticsUtils.TrackHcEvent("iap", vpr.deltaHard);
        }

		HideLoadingSplash();

		// A popup is only shown when the full UI chain down to a current screen exists; otherwise
		// it is queued and the controller listens for screen changes until the Garage opens.
		if (MenuContext.CoreGameUI != null && MenuContext.CoreGameUI.UIRoot != null && MenuContext.CoreGameUI.UIRoot.ScreensManager != null && MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen != null)
		{
			ShowPurchasedPopup(p, vpr);
		}
		else
		{
			var savedProduct = new SavedProduct { product = p, response = vpr };
			_savedProducts.Enqueue(savedProduct);
			MailMessenger.Subscribe<ScreenChangedMessage>(this);
		}

		// Rewards are applied whether the popup was shown now or queued.
		Apply(vpr);

		MailMessenger.AddMessageToInbox(new PurchaseRegisterSuccessMailMessage(p, purchase, vpr));
		MailMessenger.AddMessageToInbox(new InAppPurchaseFinished(p, vpr, PurchaseResult.Success));

	    if (UISoundsController.instance != null)
	    {
	    }
	}

	/// <summary>
	/// Chooses a popup by product type; a type with no branch, such as STARTER_PACK or PROMO, shows
	/// none here.
	/// </summary>
	protected void ShowPurchasedPopup(Product product, VerifyPurchaseResponse vpr)
	{
		if (product.Type == "GOLD")
		{
			GenericCurrencyPurchasedPopup.Create(product, Price.CurrencyType.HARD);
		}
		else if (product.Type == "PREMIUM")
		{
			// Only amounts 1 and 2 give a non-zero duration, so other premium amounts show no
			// popup.
			var duration = GetPremiumDuration(product);
			if (duration > 0)
			{
				GameUI.IAPPurchasedPopup.Create(Localization.GetFormattedText("bank/premium_purchase_popup", duration));
			}
		}
		else if (product.Type == "GACHA_TOKEN" && vpr.deltaHard == 0)
		{
			var permanentHappening = MenuContext.Happenings.GetHappeningByPreset<PermanentHappening>(HappeningPreset.Type.Permanent);
			if (permanentHappening != null)
			{
				var currencyType = permanentHappening.CurrencyId;
				var currencyIcon = BankDefinition.Instance.GetIconFor(product.Sku, currencyType);
				GenericCurrencyPurchasedPopup.Create(product, currencyType).SetRawIcon(currencyIcon);
			}
		}
		else if (product.Type == "SNOWFLAKE" || product.Type == "LUNAR_COIN" || product.Type == "JULY4_TOKEN" || product.Type == "GACHA_TOKEN")
		{
			if (vpr != null && vpr.deltaHard > 0)
			{
				IAPPurchasedPopup.Create(Localization.GetFormattedText("Got N Gold", vpr.deltaHard));
			}
		}
		else if (product.Type == "SHARDS")
		{
			ShardsPurchasedPopup.Create(product);
		}
		else if(product.Type == "ROYALE_TOKEN")
		{
			var currencyType = Price.CurrencyType.Generic ("ROYALE_TOKEN");
			var currencyIcon = BankDefinition.Instance.GetIconFor(product.Sku, currencyType);
			GenericCurrencyPurchasedPopup.Create(product, currencyType).SetRawIcon(currencyIcon);
		}
		
	}

	/// <summary>
	/// Forbidden purchases are still consumed, so the store stops re-sending them on every
	/// inventory query. No popup is shown. Every other failure leaves the purchase unconsumed, so
	/// it is retried on the next query.
	/// </summary>
	protected void OnPurcaseRegisterFailed(Product p, Purchase purchase, PlayerRequestFailInfo failedInfo)
	{
		_registerHolder = null;

		HideLoadingSplash();
		if (failedInfo.reason == PlayerRequestFailReason.Forbidden)
		{
			OpenIAB.consumeProduct(purchase);
			MailMessenger.AddMessageToInbox(new InAppPurchaseFinished(p, null, PurchaseResult.Forbidden));
		}
		else
		{
			OnPurchaseFailed(-1, failedInfo.errorMessage, p, PurchaseResult.ValidationFailure);
		}
	}

	/// <summary>
	/// Store-side failure path, with no product and result OpenIab unless the code is -1005 or 7.
	/// </summary>
	protected void OnPurchaseFailed(int code, string msg)
	{
		OnPurchaseFailed(code, msg, null, PurchaseResult.OpenIab);
	}
	
	protected void OnPurchaseFailed(int code, string msg, Product product, PurchaseResult failReason)
	{
		HideLoadingSplash();

		// -1005 is reported as Canceled with no popup.
		if (code == -1005)
		{
			MailMessenger.AddMessageToInbox(new InAppPurchaseFinished(product, null, PurchaseResult.Canceled));
			return;
		}
		// Code 7 shows the already-made message and queries the inventory again, so the owned
		// purchase reaches ProcessPurchase and is registered.
		if (code == 7)
		{
			UniversalPopup.CreateSimple(Localization.GetText("bank/error_purchase_already_made", false), null);
			QueryInventory();
			MailMessenger.AddMessageToInbox(new InAppPurchaseFinished(product, null, PurchaseResult.AlreadyOwn));
			return;
		}

		// An empty message is replaced by the server-unavailable text, so the popup is never
		// blank.
		if(string.IsNullOrEmpty(msg))
		{
            msg = Localization.GetText("error/purchase_profile_server_unavailable", true);
		}

		UniversalPopup.CreateSimple(msg, null);
		MailMessenger.AddMessageToInbox(new InAppPurchaseFinished(product, null, failReason));
	}

    protected void OnConsumePurchaseSucceeded(Purchase purchase)
	{
	}

	protected void OnConsumePurchaseFailed(string msg)
	{
	}

	protected void OnRestoreSucceeded()
	{
	}

	protected void OnRestoreFailed(string msg)
	{
	}

	protected void OnShouldAddStorePayment(string productJson)
	{
	}
	#endregion

	/// <summary>
	/// True from the OpenIAB init call until the supported or not-supported event arrives.
	/// </summary>
	private bool initialization;
	/// <summary>
	/// Set only by the billing events; PurchaseProduct refuses to start a purchase while it is
	/// false.
	/// </summary>
	private bool supported;

	/// <summary>
	/// Does nothing when no wallet exists yet.
	/// </summary>
	public static void Apply(WalletUpdateMessage message)
	{
		if (MenuContext.Wallet != null)
		{
			MenuContext.Wallet.Apply(message);
		}
	}

	/// <summary>
	/// Wallet and quests are updated only if present. The mech, equipment and offer checks always
	/// run after them, and each one starts its own server reload.
	/// </summary>
	public void Apply(VerifyPurchaseResponse vpr)
	{
		if (MenuContext.Wallet != null)
		{
			MenuContext.Wallet.Apply(vpr);
		}

		if (MenuContext.QuestsManager != null)
		{
			MenuContext.QuestsManager.apply(vpr);
		}

		CheckMechs(vpr);
		CheckEquipment(vpr);
		CheckOffers(vpr);
	}

	protected void CheckMechs(VerifyPurchaseResponse vpr)
	{
		// Only the first MECH item in the response is handled.
		var item = vpr.items.Find(p => p.value.itemType == UpgradeType.MECH);

		if(item != null)
		{
		    const string IN_INVENTORY_KEY = "starter_pack/popup_robot_inventory";
		    const string IN_HANGAR_KEY = "special/robot_bought_to_hangar";

			Player.garage.UpdateMechInfo(item.key, info =>
			{
				// A hangarSlot of -1 means the mech went to inventory, so the inventory message is
				// shown; any other slot shows the hangar message.
				if (item.value.hangarSlot == -1)
				{
					UniversalPopup.CreateSimple(Localization.GetText(IN_INVENTORY_KEY, false), null);
				}
				else
				{
					UniversalPopup.CreateSimple(Localization.GetText(IN_HANGAR_KEY, false), null);
				}

				// Equipment is reloaded only after the mech info update succeeds. Every failure in
				// this chain shows the no-connection popup with Player.Reload as its retry.
				Player.equipment.LoadEquipment(null, failInfo =>
				{
					ErrorPopup.CreateNoConnection(Player.Reload);
				});
			},
			(status, code, errorMessage) =>
			{
				ErrorPopup.CreateNoConnection(Player.Reload);
			});
		}

	}

	private void CheckEquipment(VerifyPurchaseResponse vpr)
	{
		// Only the first ITEM entry is handled; the message appears once its info has been
		// refreshed.
		var item = vpr.items.Find(p => p.value.itemType == UpgradeType.ITEM);
		const string key = "special/weapon_bought_to_inventory";

		if (item != null)
		{
			Player.equipment.UpdateItemInfo(item.key, info =>
			{
				UniversalPopup.CreateSimple(Localization.GetText(key, false), null);
			},
			(status, code, errorMessage) =>
			{
				ErrorPopup.CreateNoConnection(Player.Reload);
			});
		}

	}

	private void CheckOffers(VerifyPurchaseResponse vpr)
	{
		// Any non-null offer list, even an empty one, reloads the garage and then the equipment,
		// one after the other.
		if (vpr != null && vpr.offerItems != null)
		{
			Player.garage.Load(() =>
			{
				Player.equipment.LoadEquipment(null, failInfo =>
				{
					ErrorPopup.CreateNoConnection(Player.Reload);
				});
			}, 
				failInfo =>
				{
					ErrorPopup.CreateNoConnection(Player.Reload);
				});
		}
	}

	/// <summary>
	/// Rebuilds the account list with group A.
	/// </summary>
	public void MailReceived(PromoFinishedMailMessage message)
	{
		FillAccountProducts(ReferenceGroup);
	}

	/// <summary>
	/// Opening the store UI pauses the app, so on resume the splash left by PurchaseProduct is
	/// hidden once, and the inventory is queried to pick up purchases finished while paused.
	/// </summary>
	public override void MailReceived (AppPauseMessage message)
	{
		if (!message.Pause) 
		{
			if (needHideLoadingAfterPause) 
			{
				HideLoadingSplash ();
				needHideLoadingAfterPause = false;
			}

			if (IsSupported ())
			{
				QueryInventory ();
			}
		}
	}

	private bool _queryInventoryInProgress;
	private bool needHideLoadingAfterPause;

	/// <summary>
	/// In legacy mode the server list is not fetched. Otherwise the fetched list only updates
	/// DisabledByServer on existing products.
	/// </summary>
	public void UpdateProducts()
	{
		//not using lite-products from server
		if (Player.serverCustomParamsData.useLegacyProducts)
		{
			return;
		}

		_getProductListHolder = RestApiClient.ProductResource.GetProductList(
			OnProductsUpdateSuccess,
			OnProductsUpdateFailure);
	}

	private Holder _getProductListHolder;

	private void OnProductsUpdateSuccess(ProductListMessage response)
	{
		_getProductListHolder = null;

		// A null response or list changes nothing and posts no message.
		if (response == null || response.productsLite == null)
		{
			return;
		}

		var list = response.productsLite;
		foreach (var productMessage in list)
		{
			var product = ProductBySku(productMessage.sku);
			// Unknown SKUs and unchanged flags are skipped; new server SKUs are not added to the
			// catalogue here.
			if (product == null || product.DisabledByServer == productMessage.disabledByServer)
				continue;

			product.DisabledByServer = productMessage.disabledByServer;
		}

		// Posted even when no flag changed.
		MailMessenger.AddMessageToInbox(new ProductsUpdatedMailMessage());
	}

	private void OnProductsUpdateFailure(int status, ResponseError code, ErrorMessage message)
	{
		_getProductListHolder = null;
	}

	public void MailReceived(PlayerReloadMailMessage message)
	{
		UpdateProducts();
	}

	/// <summary>
	/// Only opening the Garage drains the queue, and it shows every saved popup in purchase order.
	/// Other screen changes leave the queue and the subscription in place.
	/// </summary>
	public void MailReceived(ScreenChangedMessage message)
	{
		if (message.NewScreen.name.Equals("Garage"))
		{
			while (_savedProducts.Count > 0)
			{
				var savedProduct = _savedProducts.Dequeue();
				ShowPurchasedPopup(savedProduct.product, savedProduct.response);
			}

			MailMessenger.Unsubscribe<ScreenChangedMessage>(this);
		}
	}

	/// <summary>
	/// Each handler added here is removed in End; the screen-changed subscription is added only
	/// while popups are queued.
	/// </summary>
	public override void Begin()
	{
		base.Begin();
        OpenIABEventManager.billingSupportedEvent += OnBillingSupported;
        OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupported;
        OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceeded;
        OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailed;
        OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceded;
        OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailed;
        OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumePurchaseSucceeded;
        OpenIABEventManager.consumePurchaseFailedEvent += OnConsumePurchaseFailed;
        OpenIABEventManager.restoreSucceededEvent += OnRestoreSucceeded;
        OpenIABEventManager.restoreFailedEvent += OnRestoreFailed;
        OpenIABEventManager.shouldAddStorePayment += OnShouldAddStorePayment;

	    Player.playerLoadedEvent += onPlayerLoaded;

        //subscibe to mail
		MailMessenger.Subscribe<PromoFinishedMailMessage>(this);
		MailMessenger.Subscribe<PlayerReloadMailMessage>(this);
	}

	/// <summary>
	/// On each player load, billing initialization runs again unless it is already supported or in
	/// progress. The account list is then rebuilt, even though its product data may still lack
	/// store prices.
	/// </summary>
	protected void onPlayerLoaded()
	{
		initialize();
		FillAccountProducts();
	}

	private void initialize()
	{
		if (supported || initialization)
		{
			return;
		}

		// Set before the OpenIAB call so a second player load during startup does not initialize
		// twice.
		initialization = true;
		FillAllProducts();

		// Inventory checks and on-device signature checks are turned off; purchases are verified
		// by the server through ProcessPurchase. Store search only considers the Google store
		// listed below.
		var options = new Options
		{
			checkInventory = false,
			storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT,
			verifyMode = OptionsVerifyMode.VERIFY_SKIP
		};

		options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, GooglePubKey);
		options.availableStoreNames = new[] { OpenIAB_Android.STORE_GOOGLE };
		OpenIAB.enableDebugLogging(false);
		OpenIAB.init(options);
	}

    public override void End()
	{
		base.End();

		// Releases pending server requests so their callbacks do not fire into a stopped
		// controller.
		_registerHolder.SafeRelease();
		_festivalCompensationHolder.SafeRelease();
		_getProductListHolder.SafeRelease();
		_initPurchaseHolder.SafeRelease();

        OpenIABEventManager.billingSupportedEvent -= OnBillingSupported;
        OpenIABEventManager.billingNotSupportedEvent -= OnBillingNotSupported;
        OpenIABEventManager.queryInventorySucceededEvent -= OnQueryInventorySucceeded;
        OpenIABEventManager.queryInventoryFailedEvent -= OnQueryInventoryFailed;
        OpenIABEventManager.purchaseSucceededEvent -= OnPurchaseSucceded;
        OpenIABEventManager.purchaseFailedEvent -= OnPurchaseFailed;
		OpenIABEventManager.consumePurchaseSucceededEvent -= OnConsumePurchaseSucceeded;
        OpenIABEventManager.consumePurchaseFailedEvent -= OnConsumePurchaseFailed;
        OpenIABEventManager.restoreSucceededEvent -= OnRestoreSucceeded;
        OpenIABEventManager.restoreFailedEvent -= OnRestoreFailed;
        OpenIABEventManager.shouldAddStorePayment -= OnShouldAddStorePayment;

        Player.playerLoadedEvent -= onPlayerLoaded;

        MailMessenger.Unsubscribe<PromoFinishedMailMessage>(this);
		MailMessenger.Unsubscribe<PlayerReloadMailMessage>(this);
	}

	/// <summary>
	/// Without billing support, the player is asked to log in and the result is
	/// BillingNotSupported.
	/// </summary>
	public void PurchaseProduct(Product product, PurchasePayload payload)
	{
		if (!supported)
		{
			ShowNeedLoginPopup();
			MailMessenger.AddMessageToInbox(new InAppPurchaseFinished(product, null, PurchaseResult.BillingNotSupported));
			return;
		}

		// The payload is saved and flushed before the store call, so it is still there if the
		// purchase only finishes after a restart.
		SetPayloadFor(product.Sku, payload);

        ShowLoadingSplash();
        OpenIAB.purchaseProduct(product.Sku, string.Empty);
		// The splash stays up while the store UI is shown; the resume handler hides it.
		needHideLoadingAfterPause = true;
	}

	private void ShowLoadingSplash()
	{
		if (MenuContext.CoreGameUI != null)
		{
			MenuContext.CoreGameUI.ShowLoadingSplash(true);
		}
    }

	private void HideLoadingSplash()
	{
		if (MenuContext.CoreGameUI != null)
		{
			MenuContext.CoreGameUI.HideLoadingSplash();
		}
    }

	private void ShowNeedLoginPopup()
	{
		UniversalPopup.Create(new UniversalPopupParameters
		{
			MainText = Localization.GetText("bank/log_in_to_google_play", false),
			DialogType = UniversalPopupParameters.PopupType.InterruptDialogs,
			HideButton = true
		}, null);
	}

	/// <summary>
	/// Amount 1 maps to premiumDay_5_USD, amount 2 to premiumDay_10_USD, and any other amount to 0.
	/// </summary>
	public int GetPremiumDuration(Product product)
	{
		var duration = 0;
		if (product.Amount == 1)
		{
			duration = Player.premiumDay_5_USD;
		}
		else if (product.Amount == 2)
		{
			duration = Player.premiumDay_10_USD;
		}

		return duration;
	}
	
	/// <summary>
	/// It is an action for HC and SC conversion for bank feature only.
	/// Don't use with other purposes.
	/// </summary>
	public void SCBankOptionConvert(int scAmount, int requiredHC, Action onSuccess = null, Action<PlayerRequestFailInfo> onFail = null, string overrideSource = null)
	{
		// Hard currency is charged through TryBuy first, and the soft conversion call runs only
		// after that charge succeeds. scAmount is not checked against requiredHC here.
		var reason = "bank/conversion";
		var price = new Price(0, requiredHC, 0, 0);
		MenuContext.Wallet.TryBuy(price, reason, overrideSource,
            () =>
            {
				MenuContext.Wallet.ConvertHardToSoftInBank(scAmount, reason, overrideSource,
                    () =>
                    {
                        onSuccess.SafeInvoke();
                    },
                    (playerRequestFailInfo) =>
                    {
                        onFail.SafeInvoke(playerRequestFailInfo);
                    });
            }, onFail);
	}

	public void UpdateConvertionCost(Action onConversionUpdated = null)
	{
		// Runs only when no cache exists, so once the silver costs are cached this never refreshes
		// them.
		if(_scConvesionCost == null)
		{
			CacheConversionCost(ProductsByType("SILVER"), onConversionUpdated);
		}
	}
	
	/// <summary>
	/// Builds a chain of callbacks from the inside out. It starts with the action that stores the
	/// dictionary, and each loop pass wraps the previous action in a cost request. Calling the
	/// outermost action runs the requests one after another in reverse list order: for amounts
	/// 500000, 1500000 and 5000000 it asks for 5000000 first, then 1500000, then 500000, and then
	/// stores the result. An empty list stores an empty dictionary at once.
	/// </summary>
	private void CacheConversionCost(List<Product> scAmounts, Action onConversionUpdated = null)
	{
		var scConversionDict = new Dictionary<int, int>();
		
		Action cahcedAction = () =>
		{
			_scConvesionCost = scConversionDict;
			_isSCConverUpToDate = true;
			if(onConversionUpdated != null)
			{
				onConversionUpdated();
			}
		};
		
		for(int i = 0; i<scAmounts.Count; i++)
		{
			// Copying okAction and amount into per-pass locals gives each closure its own values;
			// capturing cahcedAction directly would make the action call itself.
			var okAction = cahcedAction;
			var amount = scAmounts[i].Amount;
			cahcedAction = () =>
			{
				MenuContext.Wallet.GetBankSoftConversionCost(amount, (hcCost) => 
				    { 
                        scConversionDict[amount] = hcCost;
                        okAction();
				    }
				    ,null);
			};
		}
		
		cahcedAction();
	}
	
	/// <summary>
	/// Non-silver products give -1 for both values. Silver uses the cached cost for its amount, so
	/// UpdateConvertionCost must have finished first.
	/// </summary>
	public void GetConversionValues(string sku, out int sc, out int hc)
	{
		var product = ProductBySku(sku);
		if(product.Type != "SILVER")
		{
			sc = -1;
			hc = -1;
		}
		else
		{
			sc = product.Amount;
			hc = _scConvesionCost[sc];
		}
	}
	
	/// <summary>
	/// With a cached table, it only rewrites the product prices and reports success. Otherwise it
	/// fetches costs for every influence amount in AccountProducts.
	/// </summary>
	public void UpdateInfluenceConversionCost(Action onSuccess, Action onFail)
	{
		var amounts = new List<int>();
		var influence = ProductsByType("INFLUENCE");
		
		Action refreshEntries = () =>
		{
			for(int i = 0; i<influence.Count; i++)
			{
				int cost;
				// An amount missing from the table gives cost 0, which then becomes the product's
				// price.
				_influenceConvesionCost.TryGetValue(influence[i].Amount, out cost);
				influence[i].Price = cost ;
				// The cost becomes both Price and a plain-number LocalizedPrice; for example a
				// cost of 40 gives Price 40 and text "40".
				influence[i].LocalizedPrice = cost.ToString();
			}
		};
		
		if(_influenceConvesionCost != null)
		{
			refreshEntries();
			onSuccess.SafeInvoke();
		}
		else
		{
			for(int i = 0; i<influence.Count; i++)
			{
				amounts.Add(influence[i].Amount);
			}
			
			MenuContext.Wallet.GetConversionInfluenceCost(amounts, (dict) =>
            {
				_influenceConvesionCost = dict;
			    refreshEntries();
                onSuccess.SafeInvoke();
           	},
           	(info) =>
            {
                onFail.SafeInvoke();
            });
		}
	}
	
	/// <summary>
	/// The hard-currency charge is the product's Price cast to int, so it is only meaningful after
	/// UpdateInfluenceConversionCost has written the cost; legacy influence entries start with
	/// Price 0.
	/// </summary>
	public void InfluenceBankOptionConvert(Product product, Action onSuccess = null, Action<PlayerRequestFailInfo> onFail = null)
	{
		if (product.Type != "INFLUENCE")
		{
			onFail.SafeInvoke(new PlayerRequestFailInfo(PlayerRequestFailReason.Unknown));
			return;
		}

		var price = new Price(0, (int)product.Price, 0, 0);
		MenuContext.Wallet.TryBuy(price, "bank/conversion", string.Empty,
			() =>
			{
				MenuContext.Wallet.ConvertHardToInfluence(product.Amount, "bank/conversion", onSuccess, onFail);
			},
			onFail);
	}

	public static void ShowBank()
	{
		GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.Bank, null);
	}

	/// <summary>
	/// The args carry the target player and purchase context to the screen; withSnowflakes picks
	/// the festival bank instead of the clanmate bank.
	/// </summary>
	public static void ShowBankClanmate(string playerId, string playerName, string battleId, bool withSnowflakes = false, string source = "")
	{
		var args = new Dictionary<string, string>();
		args.Add("player_id", playerId);
		args.Add("player_name", playerName);
		args.Add("clanmate_purchase_source", source);
		args.Add("clanmate_purchase_battle_id", battleId);
		
		if (!withSnowflakes)
		{
		    GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.BankClanmate, args);
		}
		else
		{
            GameUI.UIScreen.Show(GameUI.ScreensManager.Screens.BankFestival, args);
		}
    }
	
	#region Data Accessors

	/// <summary>
	/// Group of the legacy reference products; the default filter for FillAccountProducts.
	/// </summary>
	public const string ReferenceGroup = "A";
	/// <summary>
	/// Products with this empty group match any filter group.
	/// </summary>
	public const string AnyGroup = "";

	private const string MECH_IN_INVENTORY_KEY = "starter_pack/popup_robot_inventory";
	private const string MECH_IN_HANGAR_KEY = "special/robot_bought_to_hangar";
	private const string QUIPMENT_IN_INVENTORY_KEY = "special/weapon_bought_to_inventory";

	const int AMOUNT_SILVER_PREMIUM = 1;
	const int AMOUNT_GOLD_PREMIUM = 2;

	/// <summary>
	/// One key per SKU, so a second purchase of the same SKU saved before the first is registered
	/// replaces the first payload.
	/// </summary>
	private string PayloadKey (string sku) { return string.Format ("payload_{0}", sku); }
	
	private void RemovePayloadFor(string sku)
	{
		PlayerPrefs.DeleteKey(PayloadKey(sku));
	}

	private void SetPayloadFor(string sku, PurchasePayload payload)
    {
        PlayerPrefs.SetString(PayloadKey(sku), payload.Serialize());
	    PlayerPrefs.Save();
	}
	
	/// <summary>
	/// A SKU with no stored key gives an empty PurchasePayload, so callers can read its fields
	/// without checking for null.
	/// </summary>
	private PurchasePayload GetPayloadFor(string sku)
	{
        if (PlayerPrefs.HasKey(PayloadKey(sku)))
        {
            return PurchasePayload.Deserialize(PlayerPrefs.GetString(PayloadKey(sku)));
        }
        return new PurchasePayload();
    }

    /// <summary>
    /// Stored in PlayerPrefs with a default of 0, and flushed on every write so the count survives
    /// a crash right after a payment.
    /// </summary>
    private int PaymentsCount
    {
        get
        {
            return PlayerPrefs.GetInt("PaymentsCount", 0);
        }
        set
        {
            PlayerPrefs.SetInt("PaymentsCount", value);
            PlayerPrefs.Save();
        }
    }
	#endregion

	public bool IsSupported()
	{
		return supported;
	}

	/// <summary>
	/// Rebuilds the account list with group A, the same as the promo-finished mail handler.
	/// </summary>
	private void OnPromoFinished()
	{
		FillAccountProducts(ReferenceGroup);
	}
}
