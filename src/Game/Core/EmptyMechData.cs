/*
 * Supplies an ISimpleMechData that reports itself empty, with blank strings, zero numbers, no
 * equipment and no actor to spawn.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message;
using Game.Actor;

namespace Game.Core
{
    public class EmptyMechData : ISimpleMechData
    {
        public string Id { get { return string.Empty; } }
        public string SkinId { get { return string.Empty; } }
        public string Name { get { return string.Empty; } }
        public int DisplayLevel { get { return 0; } }
        public int Level { get { return 0; } }
        public int Rank { get { return 0; } }
        public bool IsEmpty { get { return true; } }
        /// <summary>
        /// Builds a new empty list on each read, so a caller that changes it affects no later read.
        /// </summary>
        public List<SlotsKeyValuePair> Equipment { get { return new List<SlotsKeyValuePair>(); } }
        public IActor GetInstance()
        {
            return null;
        }
    }
}
