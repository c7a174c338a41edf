/*
 * Standalone in-app purchase support built on OpenIAB events. StandaloneSkuDetails loads a product
 * from JSON or from a ProductMessage. Its SelectPrice rewrites the currency and price text for the
 * user's currency, using a localized entry when one exists and otherwise converting the USD price.
 * CommonStandaloneIAPService builds one static Inventory from these products and reprices it on
 * every query. It answers billing, consume and inventory calls by sending OpenIAB events, while
 * subclasses implement the purchase itself.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Offers;
using OnePF;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Game.Standalone
{
    class StandaloneSkuDetails : SkuDetails
    {
        /// <summary>
        /// Price in USD, used for conversion when no localized price exists for the chosen
        /// currency.
        /// </summary>
        public double usdPrice;

        public struct PriceData
        {
            /// <summary>
            /// fl holds the numeric price and str its display text.
            /// </summary>
            public float fl;
            public string str;
        }

        public Dictionary<string, PriceData> localizedPrices;

        public StandaloneSkuDetails(string type, string sku) : base(type, sku)
        { }

        public void SelectPrice(string userPrefCurrency, double usdConversionRate)
        {
            float localPrice = 0;
            // Already in this currency, so nothing changes; Load sets CurrencyCode to null, so the
            // first SelectPrice after Load always reprices.
            if (userPrefCurrency == base.CurrencyCode) // Do nothing
                return;

            if (localizedPrices != null && localizedPrices.ContainsKey(userPrefCurrency)) {
                PriceData priceData = localizedPrices[userPrefCurrency];
                base.CurrencyCode = userPrefCurrency;
                localPrice = priceData.fl;
                base.Price = priceData.str;
            } else {
                base.CurrencyCode = userPrefCurrency;
                // Conversion rounds up to whole cents: usdPrice 1.99 at rate 75.5 gives 150.245,
                // which becomes ceil(15024.5) = 15025 and then 150.25.
                localPrice = (float) (Math.Ceiling(usdPrice*usdConversionRate*100)/100);
                // A null text makes the formatted fallback below apply.
                base.Price = null;
            }
            base.PriceValue = localPrice.ToString();
            // The fallback also covers a localized entry with empty text; 150.25 and "EUR" format
            // as "150.25 EUR", using the current culture's decimal separator.
            if (String.IsNullOrEmpty(base.Price))
                base.Price = string.Format("{0:0.00} {1}", localPrice, userPrefCurrency);
        }

        public void LoadFromJson(JSON desc)
        {
            base.Sku = desc.ToString("sku");
            base.CurrencyCode = desc.ToString("curr");
            base.PriceValue = desc.ToString("price");
            base.Price = desc.ToString("priceText");
            this.usdPrice = desc.ToFloat("usdPrice");
            // Each field maps a currency code to a two-element array: the numeric value first,
            // then the display text.
            JSON jsonPriceList = desc.ToJSON("localizedPrices");
            if (jsonPriceList != null) {
                this.localizedPrices = null;
                Dictionary<string, PriceData> priceDict = new Dictionary<string, PriceData>(jsonPriceList.fields.Count);
                foreach (var fieldItem in jsonPriceList.fields) {
                    string[] values = jsonPriceList.ToArray<string>(fieldItem.Key);
                    PriceData priceData;
                    priceData.fl = Convert.ToSingle(values[0]);
                    priceData.str = values[1];
                    priceDict.Add(fieldItem.Key, priceData);
                }
                this.localizedPrices = priceDict;
            }
        }

        public void Load(ProductMessage desc) {
            base.Sku = desc.sku;
            // A null currency code means the stored price value is the raw USD number until
            // SelectPrice runs.
            base.CurrencyCode = null;
            base.PriceValue = desc.price.ToString();
            base.Price = null;
            this.usdPrice = desc.price;
            var jsonPriceList = desc.localizedPrices;
            // With no list, or an empty list, any earlier localized prices are kept.
            if (jsonPriceList != null && jsonPriceList.Count > 0)
            {
                this.localizedPrices = null;
                var priceDict = new Dictionary<string, PriceData>(jsonPriceList.Count);

                foreach (var fieldItem in jsonPriceList)
                {
                    PriceData priceData;
                    priceData.fl = Convert.ToSingle(fieldItem.price);
                    priceData.str = fieldItem.priceText;
                    // Dictionary.Add throws if the message lists the same currency twice.
                    priceDict.Add(fieldItem.currency, priceData);
                }
                this.localizedPrices = priceDict;
            }
        }
    }

    public abstract class CommonStandaloneIAPService : Core.Service
    {
#region inner members
        /// <summary>
        /// Static, so every service instance shares one inventory, which is replaced entirely on
        /// each load.
        /// </summary>
        protected static Inventory inventory = null;
        public string baseUri = null;
        protected string testCurrency = null;
        protected double testCurrencyConversion;
        public string appDomain = string.Empty;
        /// <summary>
        /// Used by LoadInventory and by queries; unless a subclass changes these fields, prices
        /// stay in USD at rate 1.
        /// </summary>
        protected string userCurrency = "USD";
        protected double userCurrToUSDRate = 1.0;

        public string testData = null;
#endregion

        public override void Begin()
        {}

        public override void End()
        {}

        /// <summary>
        /// The base version has nothing to load: it calls OnSuccess synchronously and returns no
        /// holder.
        /// </summary>
        public virtual Holder LoadUserCurrencyInfo(Action OnSuccess, Action OnFailure)
        {
            if (OnSuccess != null)
            {
                OnSuccess();
            }
            return null;
        }

        /// <summary>
        /// Reprices with the currency and rate passed in rather than the fields, and reports the
        /// query as succeeded immediately.
        /// </summary>
        protected virtual void LoadProductsFromJson(string prodsContents, string userCurrency, double userExchangeRate)
        {
            inventory = new Inventory();
            JSON jData = new JSON(prodsContents);
            baseUri = jData.ToString("baseuri");

            JSON[] prods = jData.ToArray<JSON>("products");
            foreach (var p in prods) {
                string sku = p.ToString("sku");
                var skuDetails = new StandaloneSkuDetails("InApp", sku);
                skuDetails.LoadFromJson(p);
                skuDetails.SelectPrice(userCurrency, userExchangeRate);
                inventory.AddSkuDetails(skuDetails);
            }

            OpenIAB.EventManager.SendMessage("OnQueryInventorySucceeded", inventory);
        }

        /// <summary>
        /// Sends no OpenIAB event itself; the success event is sent later by
        /// QueryInventoryWithCurrency.
        /// </summary>
        public virtual void LoadInventory(ProductListMessage dataSource)
        {
            inventory = new Inventory();
            baseUri = dataSource.baseUri;

            foreach (var product in dataSource.products) {
                string sku = product.sku;
                var skuDetails = new StandaloneSkuDetails("InApp", sku);
                skuDetails.Load(product);
                skuDetails.SelectPrice(userCurrency, userCurrToUSDRate);
                inventory.AddSkuDetails(skuDetails);
            }
        }

        protected virtual void QueryInventoryWithCurrency(string[] inAppSkus)
        {
            // Without a loaded inventory the query fails.
            if(inventory == null){
                OpenIAB.EventManager.SendMessage("OnQueryInventoryFailed");
                return;
            }

            List<SkuDetails> sds = inventory.GetAllAvailableSkus();
            // Every query reprices the inventory, so a changed user currency takes effect; the
            // requested SKUs do not filter the result.
            for (int i = 0, ii = sds.Count; i<ii; ++i) {
                StandaloneSkuDetails skuDetails = sds[i] as StandaloneSkuDetails;
                if (skuDetails != null) {
                    skuDetails.SelectPrice(userCurrency, userCurrToUSDRate);
                }
            }

            OpenIAB.EventManager.SendMessage("OnQueryInventorySucceeded", inventory);
        }

        public virtual void init(Options options)
        {
            // Reports billing as supported immediately.
            OpenIAB.EventManager.SendMessage("OnBillingSupported");
        }

        public void consumeProduct(Purchase purchase)
        {
            // Reports the consume as succeeded with no further work.
            OpenIAB.EventManager.SendMessage("OnConsumePurchaseSucceeded", purchase);
        }

        public void queryInventory(string[] inAppSkus)
        {
            QueryInventoryWithCurrency(inAppSkus);
        }

        public abstract void purchaseProduct(string sku, string requestId);

    }

}
