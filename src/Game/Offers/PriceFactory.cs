/*
 * Turns an offer's price message into a Prices record. It uses the real-money price when realPrice
 * is present, otherwise the in-game-currency price, otherwise it returns null. Real prices pair an
 * actual SKU and a crossed-out ("fake") SKU with store products. Virtual prices pair the current
 * count with an old count. Discounts come from the offer's own ComputeDiscount whenever both sides
 * of the comparison exist.
 */
using BattleMechs.Client.Message.Offer.Price;
using UnityEngine;

namespace Game.Offers
{
    static class PriceFactory
    {
        public static Prices CreatePrices(IOffer offer, OfferPriceMessage message)
        {
            // realPrice wins when both prices are set.
            if (message.realPrice != null)
            {
                return CreatePrices(offer, message.realPrice);
            }
            if (message.virtualPrice != null)
            {
                return CreatePrices(offer, message.virtualPrice);
            }
            return null;
        }

        /// <summary>
        /// Only real prices can be bound to store products; a message carrying only a virtual price
        /// yields null here.
        /// </summary>
        public static Prices CreatePrices(IOffer offer, OfferPriceMessage message, MoneyController.Product realProduct, MoneyController.Product fakeProduct)
        {
            if (message.realPrice == null)
            {
                return null;
            }

            return CreatePrices(offer, message.realPrice, realProduct, fakeProduct);
        }

        private static Prices CreatePrices(IOffer offer, OfferPriceRealMessage message, MoneyController.Product realProduct = null,
                                          MoneyController.Product fakeProduct = null)
        {
            var prices = new Prices
            {
                PurchaseModel = OfferPurchaseModel.ByReal
            };

            string realSku = message.realSKU;
            string fakeSku = message.fakeSKU;

            // In case if list of offers were loaded from local data source, validate offers by SKUs, PriceMessage may have empty data.
            if (realSku != null)
            {
                prices.Actual = new Real(realSku, realProduct, false);
            }

            // A fake SKU takes precedence; otherwise a nested virtual price supplies the
            // crossed-out value and its discount.
            if (fakeSku != null)
            {
                prices.Fake = new Real(fakeSku, fakeProduct, true);
            }
            else if (message.VirtualPrice != null)
            {
                Prices virtualPrices = CreatePrices(offer, message.VirtualPrice);
                // The virtual overload always returns an object; only its Fake and Discount are
                // taken, so Actual stays the real SKU price.
                prices.Fake = virtualPrices.Fake;

                prices.Discount = virtualPrices.Discount;
            }

            // With both products known, the discount from their store prices replaces any discount
            // taken from the nested virtual price.
            if (realProduct != null && fakeProduct != null)
            {
                prices.Discount = offer.ComputeDiscount(realProduct.Price, fakeProduct.Price);
            }

            return prices;
        }

        private static Prices CreatePrices(IOffer offer, OfferPriceVirtualMessage message)
        {
            var prices = new Prices
            {
                PurchaseModel = OfferPurchaseModel.ByInGameCurrency
            };

            string currency = message.currency;
            long? fake = message.countOld;
            // Example: count 80 and countOld 100 give Actual 80, Fake 100 and Discount =
            // offer.ComputeDiscount(80, 100); without countOld, Fake stays null and Discount 0.
            long actual = message.count;
            prices.Actual = new InGameCurrency(currency, actual);
            
            if (fake != null)
            {
                var fakeValue = fake.Value;

                prices.Fake = new InGameCurrency(currency, fakeValue);
                prices.Discount = offer.ComputeDiscount(actual, fakeValue);
            }

            return prices;
        }

        /// <summary>
        /// Result holder; Fake stays null and Discount 0 when there is no crossed-out price.
        /// </summary>
        public class Prices
        {
            public IOfferPrice Actual;
            public IOfferPrice Fake;

            public OfferPurchaseModel PurchaseModel;
            public float Discount;
        }
    }
}
