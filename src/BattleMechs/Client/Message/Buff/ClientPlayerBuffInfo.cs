using BattleMechs.Client.Message.Battle.Stats;
using ProtoBuf;

namespace BattleMechs.Client.Message.Buff
{
    /// <summary>
    /// A player's active buffs and the mech stats they give, as the battle server syncs them.
    /// </summary>
    [ProtoContract]
    public class ClientPlayerBuffInfo
    {
        [ProtoMember(1)]
        public ClientBuffInfo[] BuffsList;
        [ProtoMember(2)]
        public MechStats MechStats;
        [ProtoMember(3)]
        public int SessionId;
    }
}
