namespace BattleMechs.Client.Message
{
    public class IdWithType
    {
        public AnalyticBundle analyticBundle;
        public string id;
        public int level;
        public int rank;
        public string typeId;
    }
}
