using ProtoBuf;

namespace BattleMechs.Client.Message
{
    /// <summary>
    /// Error reply of the server; code holds a ResponseError name.
    /// </summary>
    [ProtoContract]
    public class ErrorMessage
    {
        [ProtoMember(1)]
        public string error;
        [ProtoMember(2)]
        public string code;
        [ProtoMember(3)]
        public string message;
    }
}
