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
        /// <summary>
        /// The stats of a mech nothing modifies: every factor is 1.
        /// </summary>
        public static readonly MechStats NotModified = new MechStats { AbilityCooldown = 1f, HpMech = 1f, HpShields = 1f, Speed = 1f };

        [ProtoMember(5)]
        public float Speed;
    }
}
