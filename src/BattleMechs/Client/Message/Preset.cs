/*
 * Protobuf hangar preset: an icon at tag 1 and its mechs at tag 2.
 */
using ProtoBuf;

namespace BattleMechs.Client.Message
{
    [ProtoContract]
    public class Preset
    {
        [ProtoMember(1)]
        public string Icon;
        [ProtoMember(2)]
        public Collection<PresetMech> Mechs;
    }
}
