/*
 * Names the active buff and the conflicting buff, both as strings.
 */
namespace BattleMechs.Client.Message.Buff
{
    public class BuffReplaceMessage
    {
        public string active;
        public string conflict;
        
        public BuffReplaceMessage()
        {
        }
        
        /// <summary>
        /// Takes the active buff first, then the conflicting one, and stores both strings as given.
        /// </summary>
        public BuffReplaceMessage(string active, string conflict)
        {
            this.active = active;
            this.conflict = conflict;
        }
    }
}
