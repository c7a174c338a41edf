namespace BattleMechs.Client.Message
{
    /// <summary>
    /// Prices keyed by the amount asked for.
    /// </summary>
    public class PricesResponseMessage
    {
        public Collection<IntPair> prices;
    }
}
