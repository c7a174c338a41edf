/*
 * Message naming an id and a slot, plus a preset index and an analytic bundle.
 */
namespace BattleMechs.Client.Message
{
    public class IdWithSlotMessage
    {
        public AnalyticBundle analyticBundle;
        public string id;
        public int PresetIndex;
        public int slot;
        
        public IdWithSlotMessage()
        {
        }
        
        /// <summary>
        /// Sets only id and slot; PresetIndex stays 0 and analyticBundle stays null unless assigned
        /// afterwards.
        /// </summary>
        public IdWithSlotMessage(string id, int slot)
        {
            this.id = id;
            this.slot = slot;
        }
    }
}
