/*
 * Compact product entry: sku, product type, amount, a double price and a flag for being disabled
 * by the server.
 */
namespace BattleMechs.Client.Message
{
    public class ProductLiteMessage
    {
        public int amount;
        public bool disabledByServer;
        public double price;
        public string productType;
        public string sku;
    }
}
