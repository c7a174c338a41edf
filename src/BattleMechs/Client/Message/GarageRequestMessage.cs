/*
 * Request body holding the client's last modification time plus per-quest view times as IdWithLong
 * id/value pairs and a Store value.
 */
using System.Collections.Generic;

namespace BattleMechs.Client.Message
{
    public class GarageRequestMessage
    {
        public long lastModificationTime;
        public List<IdWithLong> questsLastModificationViewed;
        public Store Store;
        
        public GarageRequestMessage()
        {
        }
        
        /// <summary>
        /// Sets only lastModificationTime; questsLastModificationViewed and Store stay null until
        /// assigned.
        /// </summary>
        public GarageRequestMessage(long lastModificationTime)
        {
            this.lastModificationTime = lastModificationTime;
        }
    }
}
