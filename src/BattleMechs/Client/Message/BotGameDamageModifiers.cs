/*
 * Holds a Collection of range-based damage modifiers for bot games.
 */
namespace BattleMechs.Client.Message
{
    public class BotGameDamageModifiers
    {
        public Collection<BotGameDamageRangeModifier> rangeModifiers;
    }
}
