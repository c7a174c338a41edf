using ProtoBuf;

namespace BattleMechs.Client.Message
{
    /// <summary>
    /// Where in the client an action was started, for the server's analytics.
    /// </summary>
    [ProtoContract]
    public class AnalyticBundle
    {
        [ProtoMember(1)]
        public string source;
        
        public AnalyticBundle()
        {
        }
        
        public AnalyticBundle(string source)
        {
            this.source = source;
        }
    }
}
