using ProtoBuf;

namespace BattleMechs.Client.Message.Battle.Stats
{
    [ProtoContract]
    public class MechStats
    {
        [ProtoMember(1)]
        public float AbilityCooldown;
        [ProtoMember(2)]
        public float HpMech;
        [ProtoMember(3)]
        public float HpShields;
        [ProtoMember(4)]
        public MechStats NotModified;
        [ProtoMember(5)]
        public float Speed;
    }
}
