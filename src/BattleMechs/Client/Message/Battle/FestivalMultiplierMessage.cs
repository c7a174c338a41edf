/*
 * Pairs a currency string with an integer multiplier for that currency.
 */
namespace BattleMechs.Client.Message.Battle
{
    public class FestivalMultiplierMessage
    {
        public string Currency;
        public int Multiplier;
    }
}
