/*
 * Adds shop visibility, level and rank to the shared full type fields.
 */
namespace BattleMechs.Client.Message
{
    public class EquipmentFullTypeMessage : FullTypeMessage
    {
        public bool inShop;
        public int level;
        public int rank;
    }
}
