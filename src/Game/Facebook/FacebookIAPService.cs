/*
 * Runs in-app purchases through the Facebook Canvas payment dialog and reports outcomes as
 * OnPurchaseSucceeded or OnPurchaseFailed messages on the OpenIAB event manager.
 * LoadUserCurrencyInfo asks the Graph API for the user's currency and USD rate and stores them in
 * inherited fields. QueryInventoryWithCurrency then uses those fields to price the products in the
 * fbproducts resource. purchaseProduct builds a product URL from the inherited baseUri and
 * appDomain and opens the dialog. OnPurchaseCallback turns the payment result into an OpenIAB
 * Purchase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using OnePF;
using Game.Standalone;
using Facebook.Unity;
using Game.Core;
using UnityEngine;
using EventManager = OnePF.OpenIAB.EventManager;

namespace Game.Facebook
{
	/// <summary>
	/// Реализует встроенные покупки (IAB) через FB.Canvas.Pay
	/// </summary>
	public class FacebookIAPService : CommonStandaloneIAPService
	{
		public const string STORE = "com.facebook.canvas";

		public FacebookIAPService()
		{

		}

		public override void Begin()
		{

		}

		public override void End()
		{
		}

		public override Holder LoadUserCurrencyInfo(Action OnSuccess, Action OnFailure)
		{
			var h = new SimpleHolder();
			// Without a login, neither the Graph request nor test pricing is used: OnFailure runs
			// and null is returned instead of a holder.
			if (!FB.IsLoggedIn)
			{
				if (OnFailure != null)
				{
					OnFailure();
				}
				return null;
			}
			// When a test currency and a nonzero conversion are both set, the Graph call is
			// skipped and success is reported at once, again returning null.
			if (testCurrency != null && testCurrencyConversion != 0.0)
			{
				if (OnSuccess != null)
					OnSuccess();
				return null;
			}

			FB.API("me?fields=currency", HttpMethod.GET, delegate (IGraphResult result)
			{
				if (result.Error != null || result.Cancelled)
				{
					if (OnFailure != null)
					{
						OnFailure();
					}
					return;
				}
				// Проверяем ответ
				try
				{
					object cur;
					IDictionary currency = null;
					// Any exception while reading the currency object, including a response with
					// no currency key, is logged below. OnSuccess still runs, and both stored
					// values stay unchanged, because they are assigned only after both reads
					// succeed.
					if (result.ResultDictionary.TryGetValue("currency", out cur))
					{
						currency = cur as IDictionary;
					}

					string currencyCode = (string)currency["user_currency"];
					double usd_exchange_inverse = Convert.ToDouble(currency["usd_exchange_inverse"]);
					userCurrency = currencyCode;
					userCurrToUSDRate = usd_exchange_inverse;
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				if (OnSuccess != null)
				{
                    OnSuccess();
                }
			});

			return h;
		}

		protected override void QueryInventoryWithCurrency(string[] inAppSkus)
		{
			// Before any inventory exists, the product list comes from the fbproducts text asset,
			// priced with the currency code and rate stored by LoadUserCurrencyInfo; later calls
			// defer to the base class.
			if (inventory == null)
			{
				var obj = Resources.Load("fbproducts");
				var ta = obj as TextAsset;
				LoadProductsFromJson(ta.text, userCurrency, userCurrToUSDRate);
			}
			else
			{
				base.QueryInventoryWithCurrency(inAppSkus);
			}
		}

		private void OnPurchaseCallback(IPayResult res, string sku)
		{
			// A result with an error counts as a cancel or a failure: a cancel sends the Canceled
			// text, and anything else sends the error itself.
			if (res.Error != null)
			{
				if (res.Cancelled)
				{
					Debug.Log("[FBIAP] Canceled");
					EventManager.SendMessage("OnPurchaseFailed", "Canceled");
				}
				else 
				{
					Debug.LogErrorFormat("[FBIAP] {0}", res.Error);

					EventManager.SendMessage("OnPurchaseFailed", res.Error);
				}
				return;
			}

			object res_str = null;
			bool result = res.ResultDictionary.TryGetValue("payment_id", out res_str);
			// A payment_id marks a completed payment. It fills both orderId and token, the
			// signed_request becomes the receipt, request_id becomes the developer payload, and
			// the whole raw response is kept as originalJson.
			if (result && res_str != null)
			{
				string purchasadId = res_str.ToString();
				Debug.LogFormat("[FBIAP] Payment complete. Payment id: {0}", purchasadId);
				JSON jsonPurchase = new JSON();
				jsonPurchase["receipt"] = res.ResultDictionary["signed_request"] as string;
				jsonPurchase["originalJson"] = res.RawResult;
				jsonPurchase["sku"] = sku;
				jsonPurchase["orderId"] = purchasadId;
				jsonPurchase["token"] = purchasadId; 
				jsonPurchase["itemType"] = "InApp";
				jsonPurchase["appstoreName"] = STORE;
				jsonPurchase["developerPayload"] = res.ResultDictionary["request_id"] as string;
				var purchase = new Purchase(jsonPurchase.serialized);

				EventManager.SendMessage("OnPurchaseSucceeded", purchase);
			}
			else if (res.Cancelled)
			{
				Debug.Log("[FBIAP] Canceled");
				EventManager.SendMessage("OnPurchaseFailed", "Canceled");
			}
			else
			{
				Debug.Log("[FBIAP] Payment error");
				EventManager.SendMessage("OnPurchaseFailed", "Payment id is invalid");
			}
		}

		/// <summary>
		/// покупает выбранный товар
		/// </summary>
		[Obsolete("Save params on server and generate request id instead")]
		public void purchaseProduct(string sku, Dictionary<string, object> developerPayload = null)
		{
			// The payload dictionary is serialized to JSON and passed on as the request id string.
			string path = MiniJSON.Json.Serialize(developerPayload);
			purchaseProduct(sku, path);
		}

		public override void purchaseProduct(string sku, string requestId)
		{
			if (!FB.IsLoggedIn)
			{
				EventManager.SendMessage("OnPurchaseFailed", "Need login");
				return;
			}
			var serverUri = baseUri;
			if (string.IsNullOrEmpty(serverUri) || string.IsNullOrEmpty(appDomain))
			{
				EventManager.SendMessage("OnPurchaseFailed", "Invalid configuration");
				return;
			}
			// baseUri is a format string: {0} receives the sku and {1} the app domain.
			var url = string.Format(serverUri, sku, appDomain);
			// One unit is bought with the caller's request id and the inherited test currency; the
			// sku is captured so the callback can put it in the Purchase.
			FB.Canvas.Pay(url, "purchaseitem", 1, null, null, requestId, null, testCurrency, delegate (IPayResult res)
			{
				OnPurchaseCallback(res, sku);
			});
		}
	}
}
