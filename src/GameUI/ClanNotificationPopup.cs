/*
 * Shows a notification popup for a clan state change by mapping each event to a localization key.
 * Create looks up the key, optionally fills placeholders from additionalData, and opens the
 * ClanNotificationPopup prefab with the default button hidden.
 */
using System.Collections.Generic;

namespace GameUI {
    public class ClanNotificationPopup : UniversalPopup {
        /// <summary>
        /// Every event except Unknown has a key here, so Create with Unknown throws
        /// KeyNotFoundException from the indexer.
        /// </summary>
        private static readonly Dictionary<ClanStateChangeEvents, string> localization = new Dictionary<ClanStateChangeEvents, string> {
            { ClanStateChangeEvents.YouGotKicked, "clan/note_kick" },
            { ClanStateChangeEvents.PilotLeftYourClan, "clan/note_pilot_left" },
            { ClanStateChangeEvents.PilotJoinedToYourClan, "clan/note_pilot_joined" },
            { ClanStateChangeEvents.YouGotAcceptedToClan, "clan/note_accepted" },
            { ClanStateChangeEvents.LeaderYourPilotGotPromoted, "clan/note_to_leader_pilot_promoted" },
            { ClanStateChangeEvents.YouGotPromoted, "clan/note_promoted" },
            { ClanStateChangeEvents.YouGotDegraded, "clan/note_degraded" },
            { ClanStateChangeEvents.PilotBecomeALeader, "clan/note_promoted_to_leader" },
            { ClanStateChangeEvents.ClanWasDisbanded, "clan/note_disbanded" },
            { ClanStateChangeEvents.ClanNameChanged, "clan/note_name_changed" },
            { ClanStateChangeEvents.ClanMottoChanged, "clan/note_motto_changed" },
            { ClanStateChangeEvents.ClanRequestSent, "clan/success_request_sent" },
            { ClanStateChangeEvents.ClanInviteSent, "clan/success_invite_sent" }
        };

        public static UniversalPopup Create(ClanStateChangeEvents clanStateEvent, List<string> additionalData = null) {
            // The second argument false is passed the same way in the other clan popups that build
            // text from localization keys.
            var popupText = Game.Localization.Localization.GetText(localization[clanStateEvent], false);
            if (additionalData != null) {
                // List items fill {0}, {1}, … in order; for example, a two-item list fills {0} and
                // {1}. A list with fewer items than the text has placeholders makes string.Format
                // throw FormatException.
                popupText = string.Format(popupText, additionalData.ToArray());
            }
            var popup = new UniversalPopupParameters {
                MainText = popupText,
                HideButton = true
            };

            return Create(popup, "UI/Popups/ClanNotificationPopup");
        }

        /// <summary>
        /// Values map to localization keys through the dictionary above, so a new member also needs
        /// an entry there before Create can be called with it.
        /// </summary>
        public enum ClanStateChangeEvents {
            Unknown,
            YouGotKicked,
            PilotLeftYourClan,
            PilotJoinedToYourClan,
            YouGotAcceptedToClan,
            LeaderYourPilotGotPromoted,
            YouGotPromoted,
            YouGotDegraded,
            PilotBecomeALeader,
            ClanWasDisbanded,
            ClanNameChanged,
            ClanMottoChanged,
            ClanRequestSent,
            ClanInviteSent
        }
    }

}
