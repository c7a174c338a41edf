/*
 * Protobuf command with a single country flag string at tag 1.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class GetRecommendedClansCommand
    {
        [ProtoMember(1)]
        public string CountryFlag { get; set; }
    }
}
