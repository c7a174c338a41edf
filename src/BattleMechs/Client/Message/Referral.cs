/*
 * Protobuf entry for one invitee: influence at tag 1, the invitee as an Api.V1.Players.Player, a
 * double register time, a social id and a store string.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class Referral
    {
        [ProtoMember(1)]
        public int Influence;
        [ProtoMember(2)]
        public BattleMechs.Client.Api.V1.Players.Player Invitee;
        [ProtoMember(3)]
        public double RegisterTime;
        [ProtoMember(4)]
        public string SocialId;
        [ProtoMember(5)]
        public string Store;
    }
}
