/*
 * Protobuf response with a Collection of Api.V1.Clans.Clan at tag 1, the same shape as
 * GetClansByNameResponse.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class GetRecommendedClansResponse
    {
        [ProtoMember(1)]
        public Collection<Api.V1.Clans.Clan> Clans;
    }
}
