using System.Collections.Generic;

namespace BattleMechs.Client.Message
{
    /// <summary>
    /// List of a message, serialized as its repeated elements.
    /// </summary>
    public class Collection<T> : List<T>
    {
        public Collection()
        {
        }

        public Collection(IEnumerable<T> items) : base(items)
        {
        }
    }
}
