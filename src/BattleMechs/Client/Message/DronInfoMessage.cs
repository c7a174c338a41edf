/*
 * Describes one dron: its type, end time, hard per period, next reward time and rewards left.
 */
namespace BattleMechs.Client.Message
{
    public class DronInfoMessage
    {
        public string dronType;
        public long endTime;
        public long hardPerPeriod;
        public string id;
        public long nextRewardTime;
        public int rewardsLeft;
    }
}
