/*
 * Real-money price tied to a store SKU and an optional store product. It is available only when a
 * product is bound; a fake (crossed-out) price needs nothing more, while an actual price also
 * needs the product to report Available.
 */
namespace Game.Offers
{
    public class Real : IOfferPrice
    {
        private readonly bool _isFake;
        private readonly string _sku;
        private readonly MoneyController.Product _product;

        public Real(string sku, MoneyController.Product product, bool isFake)
        {
            _sku = sku;
            _product = product;
            _isFake = isFake;
        }

        public bool IsAvailable
        {
            // Example: a null product gives false whether or not the price is fake.
            get { return (Product != null) && (_isFake || Product.Available); }
        }

        public string Sku
        {
            get { return _sku; }
        }

        public MoneyController.Product Product
        {
            get { return _product; }
        }
    }

}
