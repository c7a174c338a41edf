using ProtoBuf;

namespace BattleMechs.Client.Message
{
    /// <summary>
    /// A value that is sent only when set: IsSpecified tells whether it carries one.
    /// </summary>
    [ProtoContract]
    public class IntProperty
    {
        [ProtoMember(1)]
        public bool IsSpecified { get; set; }
        [ProtoMember(2)]
        public int Value { get; set; }

        public static explicit operator IntProperty(int value)
        {
            return new IntProperty { IsSpecified = true, Value = value };
        }
    }
}
