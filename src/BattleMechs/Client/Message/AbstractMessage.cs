using System.Collections.Generic;

namespace BattleMechs.Client.Message
{
    /// <summary>
    /// Base of the server replies; every typed reply passes through AbstractResource.OnResponse.
    /// </summary>
    public class AbstractMessage
    {
        public Collection<string> completedQuests;
    }
}
