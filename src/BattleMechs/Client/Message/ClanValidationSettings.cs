using ProtoBuf;

namespace BattleMechs.Client.Message
{
    /// <summary>
    /// Length limits of the clan's editable texts.
    /// </summary>
    [ProtoContract]
    public class ClanValidationSettings
    {
        [ProtoMember(1)]
        public ClanPropertyValidationSettings Abbreviation;
        [ProtoMember(2)]
        public ClanPropertyValidationSettings Name;
        [ProtoMember(3)]
        public ClanPropertyValidationSettings Slogan;
    }
}
