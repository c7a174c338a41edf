/*
 * Wraps a single MechMessage.
 */
namespace BattleMechs.Client.Message
{
    public class MechBuyMessage
    {
        public MechMessage mechMessage;
    }
}
