/*
 * Maps the "PopupType" entry of a settings dictionary to a festival popup mode.
 */
using System.Collections.Generic;

namespace GameUI
{
    public static class FestivalPopupTypeExtractor
    {
        private const string AnnouncementType = "AboutToStartEvent";

        private const string StartType = "StartEvent";

        private const string AboutFinishType = "AboutToFinishEvent";

        private const string FinishType = "FinishEvent";

        private const string FestivalCompensation = "FestivalCompensation";

        private const string DelayedCompensation = "DelayedCompensation";

        /// <summary>
        /// Null settings and unrecognized values give None, while a dictionary with no "PopupType"
        /// key gives Beginner. For example, "StartEvent" yields Start and "DelayedCompensation"
        /// yields FestivalCompensationDelayed.
        /// </summary>
        public static FestivalPopupMode ExtractType(Dictionary<string, string> settings)
        {
            if (settings == null)
            {
                return FestivalPopupMode.None;
            }

            string type;
            if (settings.TryGetValue("PopupType", out type))
            {
                switch (type)
                {
                    case AnnouncementType:
                        return FestivalPopupMode.Announcement;

                    case StartType:
                        return FestivalPopupMode.Start;

                    case AboutFinishType:
                        return FestivalPopupMode.AboutToFinish;

                    case FinishType:
                        return FestivalPopupMode.Finish;

                    case FestivalCompensation:
                        return FestivalPopupMode.FestivalCompensationReady;

                    case DelayedCompensation:
                        return FestivalPopupMode.FestivalCompensationDelayed;

                    default:
                        return FestivalPopupMode.None;
                }
            }

            return FestivalPopupMode.Beginner;
        }
    }
}
