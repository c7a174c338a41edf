namespace Game.Offers
{
    /// <summary>
    /// Price in a game currency ("GOLD", "SILVER", ...); always available.
    /// </summary>
    public class InGameCurrency : IOfferPrice
    {
        public InGameCurrency(string type, long amount)
        {
            Type = type;
            Amount = amount;
        }

        public string Type { get; private set; }

        public long Amount { get; private set; }

        public bool IsAvailable
        {
            get { return true; }
        }
    }
}
