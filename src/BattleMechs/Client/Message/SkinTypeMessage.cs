/*
 * A skin type with its hard, soft and rp prices, item id and shop flag.
 */
namespace BattleMechs.Client.Message
{
    public class SkinTypeMessage
    {
        public int hardPrice;
        public string id;
        public bool inShop;
        public string itemId;
        public int rpPrice;
        public int softPrice;
    }
}
