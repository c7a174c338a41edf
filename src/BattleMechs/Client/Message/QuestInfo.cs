/*
 * One quest: id, name and description with localization keys, progress as current toward target,
 * reward, timing by createTime and duration, modification time, sort weight, tab, labels, link,
 * highlights, skip price and goal info.
 */
namespace BattleMechs.Client.Message
{
    public class QuestInfo
    {
        /// <summary>
        /// Nullable, so an unset ad availability stays distinct from false.
        /// </summary>
        public bool? adAvailable;
        public long createTime;
        public long current;
        public string description;
        public string descriptionKey;
        public long duration;
        public int firstReadTime;
        public GoalInfo goalInfo;
        public Collection<TutorialHighlights> highlights;
        public string id;
        public Collection<string> labels;
        public string link;
        public long modificationMillis;
        public string name;
        public string nameKey;
        public QuestRewardMessage reward;
        public int skipPrice;
        public int sortWeight;
        public string tab;
        public long target;
    }
}
