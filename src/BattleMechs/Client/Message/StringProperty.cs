using ProtoBuf;

namespace BattleMechs.Client.Message
{
    /// <summary>
    /// A value that is sent only when set: IsSpecified tells whether it carries one.
    /// </summary>
    [ProtoContract]
    public class StringProperty
    {
        [ProtoMember(1)]
        public bool IsSpecified { get; set; }
        [ProtoMember(2)]
        public string Value { get; set; }

        public static StringProperty None()
        {
            return new StringProperty();
        }

        public static StringProperty With(string value)
        {
            return new StringProperty { IsSpecified = true, Value = value };
        }

        public static implicit operator StringProperty(string value)
        {
            return With(value);
        }
    }
}
