namespace BattleMechs.Client.Message
{
    public class ProductMessage
    {
        public object /*??*/ localizedPrices;
        public double price;
        public string sku;
    }
}
