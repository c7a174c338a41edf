/*
 * Asks the server to add an item type and equip it into a numbered mech slot, with an analytics
 * bundle attached.
 */
namespace BattleMechs.Client.Message
{
    public class AddAndEquipMessage
    {
        public AnalyticBundle analyticBundle;
        public string mechId;
        public int slotNumber;
        public string typeId;
        
        public AddAndEquipMessage()
        {
        }
        
        /// <summary>
        /// Leaves analyticBundle null. The explicit empty constructor keeps parameterless
        /// construction available.
        /// </summary>
        public AddAndEquipMessage(string typeId, string mechId, int slotNumber)
        {
            this.typeId = typeId;
            this.mechId = mechId;
            this.slotNumber = slotNumber;
        }
    }
}
