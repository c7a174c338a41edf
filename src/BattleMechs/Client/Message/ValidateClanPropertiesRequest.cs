/*
 * Protobuf request carrying a clan abbreviation, name and slogan for the server to validate
 * together.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class ValidateClanPropertiesRequest
    {
        [ProtoMember(1)]
        public string ClanAbbreviation { get; set; }
        [ProtoMember(2)]
        public string ClanName { get; set; }
        [ProtoMember(3)]
        public string ClanSlogan { get; set; }
    }
}
