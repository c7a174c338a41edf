/*
 * Festival announcement popup that is also gated by player level. ExtractProperties adds a minimum
 * level to the base time fields, and both CanShow and IsOutdated test the player's level against
 * it on top of the base time window.
 */
namespace Game.Inbox
{
	using GameUI;
	using MVCS.Services.Happenings;
	using Scripts.Utils;

    public class FestivalPopupFinishNotification : FestivalPopupAnnouncementNotification
    {
        private const string MinLevelToShow = "MinLevel";

        public FestivalPopupFinishNotification(FestivalPopupMode mode) : base(mode)
        {
        }

        public long MinLevel { get; set; }

        public override bool CanShow()
        {
            // Example: with MinLevel 10 and level 7 the popup stays hidden and counts as outdated.
            // A missing or unparseable MinLevel gives 0, so any level of 0 or more passes.
            return base.CanShow() && Player.level >= MinLevel;
        }

        public override bool IsOutdated()
        {
            return base.IsOutdated() || Player.level < MinLevel;
        }

        protected override void ExtractProperties()
        {
            base.ExtractProperties();

            string value;

            int minLevel = 0;
            if (Notification.TryGetValue(MinLevelToShow, out value))
            {
                int.TryParse(value, out minLevel);
            }
            MinLevel = minLevel;
        }
    }
}
