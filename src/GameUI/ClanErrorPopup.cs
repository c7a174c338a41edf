/*
 * Opens a clan error popup from a prefab, either with ready-made text or with a message built from
 * a ClansErrors value. The enum overload builds a localization key from "clan/" plus the enum
 * member name. For the two low-level errors and the request-limit error, it fills a placeholder
 * with a value from ClanSettings. It then hands the text to the string overload. error_unknown
 * produces no popup, and the method returns null, so callers must allow for a null result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI {
    public class ClanErrorPopup : Window {
        [SerializeField]
        private Text _errorText;

        private const string PrefabPath = "UI/Popups/ClanErrorPopup";

        /// <summary>
        /// Assumes the prefab carries a ClanErrorPopup component whose _errorText is assigned in
        /// the inspector.
        /// </summary>
        public static ClanErrorPopup Create(string text) {
            var popup = UIUtils.InstantinateElement(PrefabPath).GetComponent<ClanErrorPopup>();
            popup._errorText.text = text;
            
            return popup;
        }
        
        public static ClanErrorPopup Create(ClansErrors error, string additional_info) {
            ClanErrorPopup errorPopup = null;
            if (error != ClansErrors.error_unknown) {
                // The enum is turned into its member name, so error_cant_leave looks up
                // "clan/error_cant_leave".
                string errorMessage = Game.Localization.Localization.GetText("clan/" + error, false);
                if (error == ClansErrors.error_lvl_too_low_invite || error == ClansErrors.error_lvl_too_low_request) {
                    // The localized text is expected to hold a {0} placeholder, which receives the
                    // minimum participant level.
                    errorMessage = String.Format(errorMessage, ClanController.ClanSettings.MinClanParticipantLevel);
                } else if (error == ClansErrors.error_request_limit_exceeded) {
                    // Here {0} receives the player's maximum number of open requests.
                    errorMessage = String.Format(errorMessage, ClanController.ClanSettings.PlayerMaxOpenRequests);
                }
                errorPopup = Create(errorMessage);
            }
            return errorPopup;
        }
        
        /// <summary>
        /// Member names double as localization key suffixes, so renaming a member changes the key
        /// that is looked up. error_unknown is value 0, the default, and suppresses the popup.
        /// </summary>
        public enum ClansErrors {
            error_unknown,
            error_cant_accept_invite,
            error_cant_accept_request,
            error_cant_change_motto,
            error_cant_change_name_tag,
            error_cant_create_clan,
            error_cant_degrade_pilot,
            error_cant_kick_pilot,
            error_cant_leave,
            error_cant_promote_pilot,
            error_cant_promote_to_leader,
            error_cant_reject_invite,
            error_cant_reject_request,
            error_cant_revoke_invite,
            error_cant_revoke_request,
            error_clan_full_invite,
            error_clan_full_request,
            error_clan_full_accept_invite,
            error_clan_full_accept_request,
            error_clan_info_out,
            error_clan_rating_out,
            error_clan_server_out,
            error_invite_already_sent,
            error_invites_requests_out,
            error_lvl_too_low_invite,
            error_lvl_too_low_request,
            error_motto_forbidden,
            error_name_forbidden,
            error_name_taken,
            error_name_too_short,
            error_name_interrupted,
            error_no_tag,
            error_request_already_sent,
            error_request_limit_exceeded,
            error_search_player_out,
            error_tag_forbidden,
            error_tag_taken,
            error_title_too_low_invite,
            error_already_clan_member_request,
            error_already_clan_member_invite,
            error_irrelevant_clan_candidate,
            note_disbanded,
            error_country
        }
    }
}
