using BattleMechs.Client.Api.V1.Matchmaking2;
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    /// <summary>
    /// Test-only: plays a battle on the server with the given result.
    /// </summary>
    [ProtoContract]
    public class CheatBattleCommand
    {
        [ProtoMember(1)]
        public int Place { get; set; }
        [ProtoMember(2)]
        public bool Winner { get; set; }
        [ProtoMember(3)]
        public int Iterations { get; set; }
        [ProtoMember(4)]
        public bool BattleInSquad { get; set; }
        [ProtoMember(5)]
        public GameMode GameMode { get; set; }
    }
}
