using System.Collections.Generic;

namespace Game.Inbox
{
    /// <summary>
    /// The net effect of one batch of inbox records on a history: each touched record with what
    /// happened to it.
    /// </summary>
    public class Diff
    {
        public enum RecordStatus
        {
            Added,
            Modified,
            Removed
        }

        public Dictionary<IInboxRecord, RecordStatus> Records { get; private set; }

        public Diff()
        {
            Records = new Dictionary<IInboxRecord, RecordStatus>();
        }
    }
}
