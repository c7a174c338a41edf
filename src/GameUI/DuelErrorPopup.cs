/*
 * Maps duel server errors, rejoin results and kick reasons to localization keys and shows each one
 * as a simple popup. Every factory starts from a fallback key and replaces it only for the cases
 * it lists, so unlisted codes still get a general message. The popup is then built through
 * CreateSimple with the localized text.
 */
namespace GameUI
{
    using BattleMechs.Client.Api.V1.Duels;
    using BattleMechs.Client.Message;
    using Game.Localization;
    using Game.Mail.DuelMailMessages;
    using System;

    public class DuelErrorPopup : UniversalPopup
    {

        private const string DefaultErrotLocTag = "duel/dialogs_unavailable";
        private const string SessionInvalidLocTag = "Account is used on another device";
        private const string InviteAlreadySentTag = "duel/invite_already_sent";
        private const string YouWereKickedTag = "duel/dialogs_playerkicked";
        private const string InBattleTag = "duel/dialogs_duelinbattle";
        private const string DuelIsDeadTag = "duel/dialogs_dueldead";
        private const string DuelIsOverTag = "duel/dialogs_duelover";
        private const string InviteSendErrorTag = "duel/dialogs_invitesend_error";
        private const string NotDuelTeamMemberTag = "duel/dialogs_changeleader_error";
        private const string NotInvitedToDuelTag = "duel/dialogs_invitecanceled";
        private const string DuelTeamIsFullTag = "duel/dialogs_invite_fullteam";
        private const string InviteAcceptErrorTag = "duel/dialogs_join_error";

        public DuelErrorPopup()
        {
        }

        /// <summary>
        /// General duel error popup; the optional onClick is passed to the popup. For example,
        /// Duel_Is_Over maps to the duel-over text, while an unlisted code such as
        /// Duel_Team_Is_Full falls back to the unavailable text.
        /// </summary>
        public static UniversalPopup Create(BattleMechs.Client.Message.ResponseError error, Action onClick = null)
        {
            var errorKey = DefaultErrotLocTag;
            switch (error)
            {
                case BattleMechs.Client.Message.ResponseError.Invalid_Session:
                    errorKey = SessionInvalidLocTag;
                    break;
                case BattleMechs.Client.Message.ResponseError.Alot_Repeated_Dule_Invites_From_User_Err:
                    errorKey = InviteAlreadySentTag;
                    break;
                case BattleMechs.Client.Message.ResponseError.User_Is_Not_In_Duel_Team:
                    errorKey = NotDuelTeamMemberTag;
                    break;
                case BattleMechs.Client.Message.ResponseError.Duel_Is_Over:
                    errorKey = DuelIsOverTag;
                    break;
            }            
            return CreateSimple(Localization.GetText(errorKey), onClick);
        }

        /// <summary>
        /// Rejoin popup: InBattle and Kicked get their own texts and every other result gets the
        /// fallback text; this overload takes no click callback.
        /// </summary>
        public static UniversalPopup Create(RejoinResult result)
        {
            var errorKey = DefaultErrotLocTag;
            switch (result)
            {
                case RejoinResult.InBattle:
                    errorKey = InBattleTag;
                    break;
                case RejoinResult.Kicked:
                    errorKey = YouWereKickedTag;
                    break;
            }
            return CreateSimple(Localization.GetText(errorKey));
        }

        /// <summary>
        /// Kick popup: a kick by the leader and a kick by another peer get specific texts, and any
        /// other reason shows the same text as CreateDuelIsOver.
        /// </summary>
        public static UniversalPopup CreateKicked(DuelKickedMessage message, Action onClick)
        {
            string locKey;
            switch (message.Reason)
            {
                case KickReason.ByLeader:
                {
                    locKey = YouWereKickedTag; 
                    break;
                }
                case KickReason.ByOtherPeer:
                    locKey = SessionInvalidLocTag;
                    break;
                default:
                    locKey = DuelIsDeadTag;
                    break;
            }
            return CreateSimple(Localization.GetText(locKey), onClick);
        }

        public static UniversalPopup CreateCommon()
        {
            return CreateSimple(Localization.GetText(DefaultErrotLocTag));
        }

        /// <summary>
        /// Used when sending an invite fails; its fallback is the invite-send error text rather
        /// than the general one, and repeated invites or a full team get their own texts.
        /// </summary>
        public static UniversalPopup CreateInviteSendError(BattleMechs.Client.Message.ResponseError error)
        {
            string errorKey = InviteSendErrorTag;
            switch (error)
            {
                case BattleMechs.Client.Message.ResponseError.Alot_Repeated_Dule_Invites_From_User_Err:
                    errorKey = InviteAlreadySentTag;
                    break;
                case BattleMechs.Client.Message.ResponseError.Duel_Team_Is_Full:
                    errorKey = DuelTeamIsFullTag;
                    break;
            }
            return CreateSimple(Localization.GetText(errorKey));
        }

        /// <summary>
        /// Used when accepting an invite fails: a missing invite and a cancelled invite share one
        /// text, and Duel_Is_Over gets the DuelIsDeadTag text, not the DuelIsOverTag text that
        /// Create uses for the same code.
        /// </summary>
        public static UniversalPopup CreateInviteAcceptError(BattleMechs.Client.Message.ResponseError error)
        {
            string errorKey = InviteAcceptErrorTag;
            switch (error)
            {
                case BattleMechs.Client.Message.ResponseError.User_Not_Invited_For_Duel:
                case BattleMechs.Client.Message.ResponseError.Duel_Invite_Already_Canceled:
                    errorKey = NotInvitedToDuelTag;
                    break;
                case BattleMechs.Client.Message.ResponseError.Duel_Is_Over:
                    errorKey = DuelIsDeadTag;
                    break;
            }
            return CreateSimple(Localization.GetText(errorKey));
        }

        /// <summary>
        /// Shows the same text as the default branch of CreateKicked.
        /// </summary>
        public static UniversalPopup CreateDuelIsOver(Action onClick = null)
        {
            return CreateSimple(Localization.GetText(DuelIsDeadTag), onClick);
        }
    }
}
