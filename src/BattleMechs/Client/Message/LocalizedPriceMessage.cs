/*
 * A price as a double with its currency string and display text.
 */
namespace BattleMechs.Client.Message
{
    public class LocalizedPriceMessage
    {
        public string currency;
        public double price;
        public string priceText;
    }
}
