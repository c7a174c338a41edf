namespace BattleMechs.Client.Message
{
    /// <summary>
    /// Where in the client an action was started, for the server's analytics.
    /// </summary>
    public class AnalyticBundle
    {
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
