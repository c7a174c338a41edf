/*
 * Gives the minimum and maximum allowed length for a clan property.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class ClanPropertyValidationSettings
    {
        [ProtoMember(1)]
        public int MaxLength;
        [ProtoMember(2)]
        public int MinLength;
    }
}
