/*
 * Store products in full and lite forms, with a base URI string.
 */
namespace BattleMechs.Client.Message
{
    public class ProductListMessage
    {
        public string baseUri;
        public Collection<ProductMessage> products;
        public Collection<ProductLiteMessage> productsLite;
    }
}
