/*
 * Tags an ID with a from time and a to time, both as long values.
 */
namespace BattleMechs.Client.Message
{
    public class DateRangeWithId
    {
        public long fromTime;
        public string id;
        public long toTime;
    }
}
