namespace BattleMechs.Client.Message
{
    /// <summary>
    /// One kind of shard: its sell prices, the store skus that sell it and its art keys.
    /// </summary>
    public class ShardInfoMessage
    {
        public string IconKey;
        public string Id;
        public string LocaleKey;
        public int SellPriceHard;
        public int SellPriceSoft;
        public Collection<string> SkuList;
    }
}
