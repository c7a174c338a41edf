/*
 * A product by sku with a double price and its localized prices.
 */
namespace BattleMechs.Client.Message
{
    public class ProductMessage
    {
        public Collection<LocalizedPriceMessage> localizedPrices;
        public double price;
        public string sku;
    }
}
