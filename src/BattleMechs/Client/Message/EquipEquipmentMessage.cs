/*
 * Asks the server to equip an owned equipment item, by ID, into a numbered slot of a mech.
 */
namespace BattleMechs.Client.Message
{
    public class EquipEquipmentMessage
    {
        public string id;
        public string mechId;
        public int slotNumber;
        
        public EquipEquipmentMessage()
        {
        }
        
        /// <summary>
        /// Takes its parameters in the order id, mechId, slotNumber, which matches the field
        /// declaration order.
        /// </summary>
        public EquipEquipmentMessage(string id, string mechId, int slotNumber)
        {
            this.id = id;
            this.mechId = mechId;
            this.slotNumber = slotNumber;
        }
    }
}
