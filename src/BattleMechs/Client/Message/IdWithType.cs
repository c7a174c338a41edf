/*
 * Protobuf description of one item: type, hangar slot, source UI, analytics, id, level, rank and
 * type id, numbered 1 to 8 by attribute regardless of where each is declared.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class IdWithType
    {
        [ProtoMember(1)]
        public UpgradeType itemType;
        [ProtoMember(2)]
        public int hangarSlot;
        [ProtoMember(3)]
        public string sourceUI;

        /// <summary>
        /// Fills id, typeId, level and sourceUI only; itemType, hangarSlot and rank keep their zero
        /// defaults and analyticBundle stays null.
        /// </summary>
        public static IdWithType getMessage(string id, string typeId, int level, string sourceUI)
        {
            return new IdWithType { id = id, typeId = typeId, level = level, sourceUI = sourceUI };
        }

        [ProtoMember(4)]
        public AnalyticBundle analyticBundle;
        [ProtoMember(5)]
        public string id;
        [ProtoMember(6)]
        public int level;
        [ProtoMember(7)]
        public int rank;
        [ProtoMember(8)]
        public string typeId;
    }
}
