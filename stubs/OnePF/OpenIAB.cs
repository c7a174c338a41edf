// Stand-in for the OpenIAB billing plugin (namespace OnePF). Billing is supported and the
// inventory holds the products asked for, but no purchase is paid: every purchase answers
// "user cancelled" unless a test's own call (OpenIAB.TestSetNextPurchaseResult) makes the next
// one succeed. A paid purchase stays in the inventory until it is consumed, as in the store.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace OnePF
{
	public enum SearchStrategy
	{
		BEST_FIT = 0,
		INSTALLER = 1,
		INSTALLER_THEN_BEST_FIT = 2
	}

	public enum OptionsVerifyMode
	{
		VERIFY_EVERYTHING = 0,
		VERIFY_SKIP = 1,
		VERIFY_ONLY_KNOWN = 2
	}

	public class Options
	{
		public bool checkInventory = true;
		public SearchStrategy storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
		public OptionsVerifyMode verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
		public string[] availableStoreNames = new string[0];
	}

	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "com.google.play";
	}

	public class SkuDetails
	{
		public SkuDetails()
		{
		}

		public SkuDetails(string itemType, string sku)
		{
			ItemType = itemType;
			Sku = sku;
		}

		public string ItemType { get; protected set; }
		public string Sku { get; protected set; }
		public string Type { get; protected set; }
		public string Price { get; protected set; }
		public string Title { get; protected set; }
		public string Description { get; protected set; }
		public string CurrencyCode { get; protected set; }
		public string PriceValue { get; protected set; }
		public string CountryCode { get; protected set; }

		internal static SkuDetails FromStore(string sku)
		{
			// Any sku is listed, with a zero USD price and no title or description; the store
			// gives its own prices and leaves out skus it does not know.
			return new SkuDetails("inapp", sku)
			{
				Price = "0.00 USD",
				PriceValue = "0",
				CurrencyCode = "USD",
				CountryCode = "US"
			};
		}
	}

	public class Purchase
	{
		public Purchase()
		{
		}

		/// <summary>Reads a purchase from the store's JSON (keys as the store writes them).</summary>
		public Purchase(string json)
		{
			var data = JObject.Parse(json);
			ItemType = (string)data["itemType"];
			OrderId = (string)data["orderId"];
			PackageName = (string)data["packageName"];
			Sku = (string)data["sku"];
			PurchaseTime = (long?)data["purchaseTime"] ?? 0;
			PurchaseState = (int?)data["purchaseState"] ?? 0;
			DeveloperPayload = (string)data["developerPayload"];
			Token = (string)data["token"];
			OriginalJson = (string)data["originalJson"];
			Signature = (string)data["signature"];
			AppstoreName = (string)data["appstoreName"];
			Receipt = (string)data["receipt"];
		}

		public string ItemType { get; private set; }
		public string OrderId { get; private set; }
		public string PackageName { get; private set; }
		public string Sku { get; private set; }
		public long PurchaseTime { get; private set; }
		public int PurchaseState { get; private set; }
		public string DeveloperPayload { get; private set; }
		public string Token { get; private set; }
		public string OriginalJson { get; private set; }
		public string Signature { get; private set; }
		public string AppstoreName { get; private set; }
		public string Receipt { get; private set; }
	}

	public class Inventory
	{
		private readonly Dictionary<string, SkuDetails> _skuMap = new Dictionary<string, SkuDetails>();
		private readonly Dictionary<string, Purchase> _purchaseMap = new Dictionary<string, Purchase>();

		public List<SkuDetails> GetAllAvailableSkus()
		{
			return new List<SkuDetails>(_skuMap.Values);
		}

		public List<Purchase> GetAllPurchases()
		{
			return new List<Purchase>(_purchaseMap.Values);
		}

		public void AddSkuDetails(SkuDetails d)
		{
			_skuMap[d.Sku] = d;
		}

		public void AddPurchase(Purchase p)
		{
			_purchaseMap[p.Sku] = p;
		}
	}

	/// <summary>The billing events, raised by the messages that OpenIAB.EventManager receives.</summary>
	public static class OpenIABEventManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;
		public static event Action restoreSucceededEvent;
		public static event Action<string> restoreFailedEvent;
		public static event Action<string> shouldAddStorePayment;

		internal static void Receive(string methodName, object value)
		{
			switch (methodName)
			{
				case "OnBillingSupported":
					billingSupportedEvent?.Invoke();
					break;
				case "OnBillingNotSupported":
					billingNotSupportedEvent?.Invoke(value as string);
					break;
				case "OnQueryInventorySucceeded":
					queryInventorySucceededEvent?.Invoke(value as Inventory);
					break;
				case "OnQueryInventoryFailed":
					queryInventoryFailedEvent?.Invoke(value as string);
					break;
				case "OnPurchaseSucceeded":
					purchaseSucceededEvent?.Invoke(value as Purchase);
					break;
				case "OnPurchaseFailed":
					int code;
					string message;
					ParseError(value as string, out code, out message);
					purchaseFailedEvent?.Invoke(code, message);
					break;
				case "OnConsumePurchaseSucceeded":
					consumePurchaseSucceededEvent?.Invoke(value as Purchase);
					break;
				case "OnConsumePurchaseFailed":
					consumePurchaseFailedEvent?.Invoke(value as string);
					break;
				case "OnRestoreSucceeded":
					restoreSucceededEvent?.Invoke();
					break;
				case "OnRestoreFailed":
					restoreFailedEvent?.Invoke(value as string);
					break;
				case "OnShouldAddStorePayment":
					shouldAddStorePayment?.Invoke(value as string);
					break;
			}
		}

		/// <summary>A failure message is "code|text"; a bare text has code -1.</summary>
		private static void ParseError(string message, out int code, out string text)
		{
			code = -1;
			text = "Unknown error";
			if (string.IsNullOrEmpty(message))
				return;
			var tokens = message.Split('|');
			if (tokens.Length >= 2)
			{
				int.TryParse(tokens[0], out code);
				text = tokens[1];
			}
			else
			{
				text = message;
			}
		}
	}

	public static class OpenIAB
	{
		/// <summary>The store's answer to a purchase the user cancels.</summary>
		private const string UserCancelled = "-1005|User canceled";

		private static readonly Dictionary<string, Purchase> _owned = new Dictionary<string, Purchase>();
		private static bool? _nextPurchaseSucceeds;
		private static int _orders;

		/// <summary>The object the billing plugin sends its messages to.</summary>
		public static class EventManager
		{
			public static void SendMessage(string methodName)
			{
				OpenIABEventManager.Receive(methodName, null);
			}

			public static void SendMessage(string methodName, object value)
			{
				OpenIABEventManager.Receive(methodName, value);
			}
		}

		/// <summary>
		/// For tests only: the next purchase is paid (true) or cancelled (false). Without this
		/// call every purchase is cancelled.
		/// </summary>
		public static void TestSetNextPurchaseResult(bool paid)
		{
			_nextPurchaseSucceeds = paid;
		}

		public static void enableDebugLogging(bool enabled)
		{
		}

		public static void init(Options options)
		{
			// billingSupportedEvent is raised before init returns, so handlers must be hooked
			// first; the plugin's message arrives at a later frame. The options, store keys
			// included, are ignored here.
			EventManager.SendMessage("OnBillingSupported");
		}

		public static void queryInventory(string[] inAppSkus)
		{
			var inventory = new Inventory();
			if (inAppSkus != null)
			{
				foreach (var sku in inAppSkus)
					inventory.AddSkuDetails(SkuDetails.FromStore(sku));
			}
			foreach (var purchase in _owned.Values)
				inventory.AddPurchase(purchase);
			// The inventory event is raised before queryInventory returns, unlike the plugin's
			// later message.
			EventManager.SendMessage("OnQueryInventorySucceeded", inventory);
		}

		public static void purchaseProduct(string sku, string developerPayload)
		{
			bool paid = _nextPurchaseSucceeds == true;
			_nextPurchaseSucceeds = null;
			// The store answers from its own screen: the plugin's message reaches the game at a later frame.
			UnityEngine.EngineLoop.AtFrameStart(() => Answer(sku, developerPayload, paid));
		}

		private static void Answer(string sku, string developerPayload, bool paid)
		{
			if (!paid)
			{
				EventManager.SendMessage("OnPurchaseFailed", UserCancelled);
				return;
			}

			string orderId = "test-order-" + (++_orders);
			var data = new JObject
			{
				["itemType"] = "inapp",
				["orderId"] = orderId,
				["sku"] = sku,
				["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
				["purchaseState"] = 0,
				["developerPayload"] = developerPayload,
				["token"] = orderId,
				["appstoreName"] = OpenIAB_Android.STORE_GOOGLE,
				["signature"] = string.Empty
			};
			data["originalJson"] = data.ToString(Newtonsoft.Json.Formatting.None);
			var purchase = new Purchase(data.ToString());
			// A second paid purchase of a sku still owned replaces the first one here; Google Play
			// refuses to sell an item that is owned and not yet consumed.
			_owned[sku] = purchase;
			EventManager.SendMessage("OnPurchaseSucceeded", purchase);
		}

		public static void consumeProduct(Purchase purchase)
		{
			if (purchase == null || !_owned.Remove(purchase.Sku))
			{
				EventManager.SendMessage("OnConsumePurchaseFailed", "Item not owned");
				return;
			}
			// The consume answer is raised before consumeProduct returns, where the store answers
			// at a later frame.
			EventManager.SendMessage("OnConsumePurchaseSucceeded", purchase);
		}
	}
}
