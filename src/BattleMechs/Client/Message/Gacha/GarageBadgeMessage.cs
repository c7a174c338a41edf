/*
 * Describes one garage badge: its ID, banner, date range, links, entry point and its highlight,
 * gacha preset, timer flag, badge value and minimum level.
 */
namespace BattleMechs.Client.Message.Gacha
{
    public class GarageBadgeMessage
    {
        public bool BadgeValue;
        public string BannerId;
        public DateRangeWithId DateRangeWithId;
        public string EntryPoint;
        public ExternalLinks ExternalLinks;
        public string GachaPresetType;
        public bool HighlightEntryPoint;
        public string Id;
        public bool IsTimerOn;
        public int MinLevel;
    }
}
