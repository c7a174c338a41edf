namespace BattleMechs.Client.Message
{
    public class IdWithType
    {
        public UpgradeType itemType;
        public int hangarSlot;
        public string sourceUI;

        public static IdWithType getMessage(string id, string typeId, int level, string sourceUI)
        {
            return new IdWithType { id = id, typeId = typeId, level = level, sourceUI = sourceUI };
        }

        public AnalyticBundle analyticBundle;
        public string id;
        public int level;
        public int rank;
        public string typeId;
    }
}
