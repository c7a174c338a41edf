/*
 * Returns the clan, with its participants, after its properties change, in protobuf field 1.
 */
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class ChangeClanPropertiesResponse
    {
        [ProtoMember(1)]
        public ClanWithParticipants Clan;
    }
}
