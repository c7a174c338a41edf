/*
 * Protobuf profile view of a player: country flag, name, tag, level, last hangar preset, battle
 * stats and records, and mechs as MechViewMessage entries whose equipment nests IdWithType, so all
 * three contracts serialize as one tree.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class PlayerViewMessage
    {
        /// <summary>
        /// Tags run 1 to 13 in declaration order; a new field needs an unused number, and existing
        /// numbers must stay fixed for older payloads to read.
        /// </summary>
        [ProtoMember(1)]
        public string CountryFlag;
        [ProtoMember(2)]
        public int LastHangarPreset;
        [ProtoMember(3)]
        public long damageByBattle;
        [ProtoMember(4)]
        public long damageRecord;
        [ProtoMember(5)]
        public string destroyedMechByBattle;
        [ProtoMember(6)]
        public int destroyedMechRecord;
        [ProtoMember(7)]
        public int level;
        [ProtoMember(8)]
        public Collection<MechViewMessage> mechs;
        [ProtoMember(9)]
        public string name;
        [ProtoMember(10)]
        public string tag;
        [ProtoMember(11)]
        public string winPercentage;
        [ProtoMember(12)]
        public int winsByYear;
        [ProtoMember(13)]
        public long winsSeries;
    }
}
