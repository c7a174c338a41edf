/*
 * Describes a festival: its banner, dated ID range, links and timer flag.
 */
namespace BattleMechs.Client.Message.Festival
{
    public class FestivalInfoMessage
    {
        public string BannerId;
        public DateRangeWithId Id;
        public ExternalLinks Links;
        public bool Timer;
    }
}
