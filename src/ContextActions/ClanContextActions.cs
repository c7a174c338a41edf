/*
 * Context-menu buttons for clan screens, one class per action, each a ButtonAction over the object
 * the menu was opened on: a player profile, a clan profile, a membership request, an invite or a
 * clan candidate. Each class builds its ButtonForPopupParameters (localized text, color, optional
 * prefab) and gives an ActionWeight. IsAllowed decides whether the button applies by reading
 * MenuContext.ClanController, the viewer's role and the target's role or status. Execute mostly
 * forwards the bound _target's ids to the clan controller, the player's clan instance or the squad
 * manager, passing OnSuccess/OnError through and returning the resulting Holder. The label-style
 * actions only call OnError and return null, and the profile and present actions call OnSuccess at
 * once.
 */
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;
using BattleMechs.Client.Api.V1.Squads2;
using Game.Core;
using Game.Localization;
using Game.Logger;
using GameUI;
using UnityEngine;
using Scripts.Utils;
using UI_2._0.Specials.Clan;

namespace ContextActions
{
    /// <summary>
    /// Reject button on a player profile, for an officer handling that player's pending request to
    /// join the officer's clan.
    /// </summary>
    public class RejectRequestForPlayerAction : ButtonAction<ClanPlayerProfileWrapper>
    {
        #region Locale strings

        /// <summary>
        /// Built once in the constructor, so the localized text is read when the action is created,
        /// not each time the menu opens.
        /// </summary>
        private ButtonForPopupParameters _buttonParametrs;
        private const string _declineRequest = "clan/button_reject";

        #endregion

        public RejectRequestForPlayerAction() : base(false)
        {
            _buttonParametrs = new ButtonForPopupParameters
            {
                Text = Localization.GetText(_declineRequest),
                Decision = ButtonDecisionColor.Neutral,
                ButtonAction = this
            };
        }

        /// <summary>
        /// Gives 0 here against 1 for AcceptRequestForPlayerAction on the same target type, so the
        /// two buttons get distinct weights.
        /// </summary>
        public override int ActionWeight
        {
            get { return 0; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override bool IsAllowed(ClanPlayerProfileWrapper target)
        {
            // The entry is fetched twice: the null check must come first, because &&
            // short-circuits and Status is read only when a Request entry exists for that player
            // id. The viewer must be at least Officer in an initialized controller.
            return MenuContext.ClanController.IsInited &&
                   MenuContext.ClanController.IsClanMember && MenuContext.ClanController.MyClanInstance.MyRole >= ClanRole.Officer &&
                   MenuContext.ClanController.MyClanInstance.RequestsAndInvites.Get(target.Player.Id, InviteRequestType.Request) != null &&
                   MenuContext.ClanController.MyClanInstance.RequestsAndInvites
                       .Get(target.Player.Id, InviteRequestType.Request).Status == ClanMembershipStatus.Requested;
        }

        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            // false resolves the request as a rejection; AcceptRequestForPlayerAction makes the
            // same call with true.
            return MenuContext.ClanController.MyClanInstance.ResolveJoinRequest(_target.Player.Id, false, _source, OnSuccess, OnError);
        }
    }

    /// <summary>
    /// Accept button shown on a membership request entry itself, where the target already carries
    /// the requester and the status.
    /// </summary>
    public class AcceptRequestAction : ButtonAction<ClanRequestsOfMembership>
    {
        #region Locale strings

        private ButtonForPopupParameters _buttonParametrs;
        private const string _acceptRequest = "clan/button_accept_request";

        #endregion

        public AcceptRequestAction() : base(false)
        {
            _buttonParametrs = new ButtonForPopupParameters
            {
                Text = Localization.GetText(_acceptRequest),
                Decision = ButtonDecisionColor.Good,
                ButtonAction = this
            };
        }

        public override int ActionWeight
        {
            get { return 2; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override bool IsAllowed(ClanRequestsOfMembership target)
        {
			// Unlike the player-profile variants, this does not check IsInited or look the request
			// up; it trusts the target's own Status, so only entries still in Requested state get
			// the button.
			return MenuContext.ClanController.IsClanMember && MenuContext.ClanController.MyClanInstance.MyRole >= ClanRole.Officer &&
                      target.Status == ClanMembershipStatus.Requested;
        }

		public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
			// Takes the id from the request's Requester rather than from a profile; true means
			// accept.
			return MenuContext.ClanController.MyClanInstance.ResolveJoinRequest(_target.Requester.Id, true, _source, OnSuccess, OnError);
		}
    }

    /// <summary>
    /// Accept counterpart of RejectRequestForPlayerAction, with the same visibility checks, so both
    /// buttons appear together on a profile with a pending request.
    /// </summary>
    public class AcceptRequestForPlayerAction : ButtonAction<ClanPlayerProfileWrapper>
    {
        #region Locale strings

        private ButtonForPopupParameters _buttonParametrs;
        private const string _acceptRequest = "clan/button_accept_request";

        #endregion

        public AcceptRequestForPlayerAction() : base(false)
        {
            _buttonParametrs = new ButtonForPopupParameters
            {
                Text = Localization.GetText(_acceptRequest),
                Decision = ButtonDecisionColor.Good,
                ButtonAction = this
            };
        }

        public override int ActionWeight
        {
            get { return 1; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override bool IsAllowed(ClanPlayerProfileWrapper target)
        {
            // Same chain as the reject variant: initialized controller, viewer at least Officer,
            // and a Request entry for this player whose Status is Requested.
            return MenuContext.ClanController.IsInited &&
                   MenuContext.ClanController.IsClanMember && MenuContext.ClanController.MyClanInstance.MyRole >= ClanRole.Officer &&
                   MenuContext.ClanController.MyClanInstance.RequestsAndInvites.Get(target.Player.Id, InviteRequestType.Request) != null &&
                   MenuContext.ClanController.MyClanInstance.RequestsAndInvites
                       .Get(target.Player.Id, InviteRequestType.Request).Status == ClanMembershipStatus.Requested;
        }

        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            // Same request call as the reject variant, with true to accept the player into the
            // viewer's clan.
            return MenuContext.ClanController.MyClanInstance.ResolveJoinRequest(_target.Player.Id, true, _source, OnSuccess, OnError);
        }
    }

    /// <summary>
    /// Accept button on an invite the player has received, used only while the player is outside
    /// any clan.
    /// </summary>
    public class AcceptInviteAction : ButtonAction<PlayerInviteToClan>
    {
        #region Locale strings

        private ButtonForPopupParameters _buttonParametrs;
        private const string _acceptRequest = "clan/button_accept_request";


        #endregion

        public AcceptInviteAction() : base(false)
        {
            _buttonParametrs = new ButtonForPopupParameters
            {
                Text = Localization.GetText(_acceptRequest),
                Decision = ButtonDecisionColor.Good,
                ButtonAction = this
            };
        }

        public override int ActionWeight
        {
            get { return 2; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override bool IsAllowed(PlayerInviteToClan target)
        {
            // Any status except Declined passes, so an invite with any other status still offers
            // Accept; members of a clan never see it.
            return !MenuContext.ClanController.IsClanMember &&
                   target.Status != ClanMembershipStatus.Declined;
        }

        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
			// Joins by the inviting clan's id; the invite object itself is not passed on.
			return MenuContext.ClanController.AcceptInviteToClan(_target.Clan.Id, _source, OnSuccess, OnError);
        }
    }

    /// <summary>
    /// Accept-invite button shown on a clan's profile instead of on the invite entry.
    /// </summary>
    public class AcceptInviteForClanAction : ButtonAction<ClanProfileWrapper>
    {
        #region Locale strings

        private ButtonForPopupParameters _buttonParametrs;
        private const string _acceptRequest = "clan/button_accept_request";


        #endregion

        public AcceptInviteForClanAction() : base(false)
        {
            _buttonParametrs = new ButtonForPopupParameters
            {
                Text = Localization.GetText(_acceptRequest),
                Decision = ButtonDecisionColor.Good,
                ButtonAction = this
            };
        }

        public override int ActionWeight
        {
            get { return 1; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override bool IsAllowed(ClanProfileWrapper target)
        {
            // Looks up in the controller-level RequestsAndInvites, not MyClanInstance's, keyed by
            // the clan id and the Invite type.
            var invite = MenuContext.ClanController.RequestsAndInvites.Get(target.Id, InviteRequestType.Invite);
            // A clan that sent no invite yields null here and the button stays hidden; a declined
            // invite hides it too.
            return !MenuContext.ClanController.IsClanMember &&
                   invite != null &&
                   invite.Status != ClanMembershipStatus.Declined;
        }

        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
			return MenuContext.ClanController.AcceptInviteToClan(_target.Id, _source, OnSuccess, OnError);
        }
    }

    /// <summary>
    /// Reject button on a received invite; it shares AcceptInviteAction's visibility rule, so the
    /// two show as a pair.
    /// </summary>
    public class RejectInviteAction : ButtonAction<PlayerInviteToClan>
    {
        #region Locale strings

        private ButtonForPopupParameters _buttonParametrs;
        private const string _declineRequest = "clan/button_reject";

        #endregion

        public RejectInviteAction() : base(false)
        {
            _buttonParametrs = new ButtonForPopupParameters
            {
                Text = Localization.GetText(_declineRequest),
                Decision = ButtonDecisionColor.Neutral,
                ButtonAction = this
            };
        }

        public override int ActionWeight
        {
            get { return 0; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override bool IsAllowed(PlayerInviteToClan target)
        {
            // Same rule as AcceptInviteAction: no current clan and the invite not already
            // Declined.
            return !MenuContext.ClanController.IsClanMember &&
                   target.Status != ClanMembershipStatus.Declined;
        }

        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            // Declines by the inviting clan's id and passes _source along with the callbacks.
            return MenuContext.ClanController.RejectInviteToClan(_target.Clan.Id, _source, OnSuccess,
                OnError);
        }
    }

    /// <summary>
    /// Reject counterpart of AcceptInviteForClanAction, shown on a clan profile.
    /// </summary>
    public class RejectInviteForClanAction : ButtonAction<ClanProfileWrapper>
    {
        #region Locale strings

        private ButtonForPopupParameters _buttonParametrs;
        private const string _declineRequest = "clan/button_reject";

        #endregion

        public RejectInviteForClanAction() : base(false)
        {
            _buttonParametrs = new ButtonForPopupParameters
            {
                Text = Localization.GetText(_declineRequest),
                Decision = ButtonDecisionColor.Neutral,
                ButtonAction = this
            };
        }

        public override int ActionWeight
        {
            get { return 0; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override bool IsAllowed(ClanProfileWrapper target)
        {
            // Same lookup and null guard as AcceptInviteForClanAction, keyed by the clan profile's
            // id.
            var invite = MenuContext.ClanController.RequestsAndInvites.Get(target.Id, InviteRequestType.Invite);
            return !MenuContext.ClanController.IsClanMember &&
                   invite != null &&
                   invite.Status != ClanMembershipStatus.Declined;
        }

        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            return MenuContext.ClanController.RejectInviteToClan(_target.Id, _source, OnSuccess,
                OnError);
        }
    }

    /// <summary>
    /// Kick button on a clan member's profile; the base receives true and ConfirmText supplies the
    /// confirmation message.
    /// </summary>
    public class KickMemberFromClan : ButtonAction<ClanPlayerProfileWrapper>
    {
        #region Locale strings

        private ButtonForPopupParameters _buttonParametrs;
        private const string _kickTag = "clan/button_kick_member";
        private const string _alarmKickTag = "clan/confirm_kick_pilot";

        #endregion

        public KickMemberFromClan() : base(true)
        {
            _buttonParametrs = new ButtonForPopupParameters()
            {
                Text = Localization.GetText(_kickTag),
                Decision = ButtonDecisionColor.Neutral,
                ButtonAction = this
            };
        }

        public override int ActionWeight
        {
            get { return 1; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override string ConfirmText
        {
            get
            {
                // Formats the message with the target's name, so it is only valid after Bind has
                // set _target.
                return Localization.GetFormattedText(_alarmKickTag, _target.Player.Name);
            }

        }

        /// <summary>
        /// Stores only the target; the source argument is not kept, and KickFromClan takes no
        /// source.
        /// </summary>
        public override void Bind(ClanPlayerProfileWrapper target, string source)
        {
            _target = target;
        }

        public override bool IsAllowed(ClanPlayerProfileWrapper target)
        {
            // Requires: not the viewer themself, target in a clan role, same clan as the viewer,
            // and viewer strictly above the target. For example an Officer viewing another Officer
            // fails MyRole > target.Role, so equal ranks cannot kick each other.
            return MenuContext.ClanController.IsInited &&
                target.Player.Id != Player.id &&
                MenuContext.ClanController.IsClanMember &&
                target.Role > ClanRole.None &&
                MenuContext.ClanController.MyClanInstance.Id == target.Clan.Details.Id &&
                MenuContext.ClanController.MyClanInstance.MyRole > target.Role;
        }

        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            // Passes only the player id; the clan is the viewer's own instance.
            return MenuContext.ClanController.MyClanInstance.KickFromClan(_target.Player.Id, OnSuccess,
                OnError);
        }
    }

    /// <summary>
    /// Promotes a plain Member to Officer after confirmation.
    /// </summary>
    public class PromoteMemberAction : ButtonAction<ClanPlayerProfileWrapper>
    {
        #region Locale strings

        private ButtonForPopupParameters _buttonParametrs;
        private const string _increaseRoleButtonTag = "clan/button_promote";
        private const string _alarmIncreaseRoleTag = "clan/confirm_promote_pilot";

        #endregion

        public PromoteMemberAction() : base(true)
        {
            _buttonParametrs = new ButtonForPopupParameters()
            {
                Text = Localization.GetText(_increaseRoleButtonTag),
                Decision = ButtonDecisionColor.Neutral,
                ButtonAction = this
            };
        }

        public override int ActionWeight
        {
            get { return 3; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override string ConfirmText
        {
            get
            {
                return Localization.GetFormattedText(_alarmIncreaseRoleTag, _target.Player.Name);
            }
        }

        public override void Bind(ClanPlayerProfileWrapper target, string source)
        {
            _target = target;
        }

        public override bool IsAllowed(ClanPlayerProfileWrapper target)
        {
            // Target must be exactly Member and the viewer ranked above Member; an Officer target
            // is excluded here and handled by MakeLeaderAction.
            return MenuContext.ClanController.IsInited &&
                target.Player.Id != Player.id &&
                MenuContext.ClanController.IsClanMember &&
                target.Role == ClanRole.Member &&
                MenuContext.ClanController.MyClanInstance.Id == target.Clan.Details.Id &&
                MenuContext.ClanController.MyClanInstance.MyRole > target.Role;
        }

        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            // The new role is always Officer; there is no other step up from this action.
            return MenuContext.ClanController.MyClanInstance.UpdateClanMemberRole(_target.Player.Id,
                    ClanRole.Officer, OnSuccess,
                    OnError);
        }
    }

    /// <summary>
    /// Demotes a member who ranks above Member back to Member after confirmation.
    /// </summary>
    public class DegradeMemberAction : ButtonAction<ClanPlayerProfileWrapper>
    {
        #region Locale Strings
        private ButtonForPopupParameters _buttonParametrs;
        private const string _decreaseRoleButtonTag = "clan/button_degrade";
        private const string _alarmDecreaseRoleTag = "clan/confirm_degrade_pilot";

        #endregion

        public DegradeMemberAction() : base(true)
        {
            _buttonParametrs = new ButtonForPopupParameters()
            {
                Text = Localization.GetText(_decreaseRoleButtonTag),
                ButtonAction = this,
                Decision = ButtonDecisionColor.Neutral
            };
        }

        public override int ActionWeight
        {
            get { return 2; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override string ConfirmText
        {
            get
            {
                return Localization.GetFormattedText(_alarmDecreaseRoleTag, _target.Player.Name);
            }
        }

        public override void Bind(ClanPlayerProfileWrapper target, string source)
        {
            _target = target;
        }

        public override bool IsAllowed(ClanPlayerProfileWrapper target)
        {
            // Target must rank above Member and below the viewer. For example demoting an Officer
            // requires a viewer ranked above Officer, so Officers cannot demote each other.
            return MenuContext.ClanController.IsInited &&
                target.Player.Id != Player.id &&
                MenuContext.ClanController.IsClanMember &&
                target.Role > ClanRole.Member &&
                MenuContext.ClanController.MyClanInstance.Id == target.Clan.Details.Id &&
                MenuContext.ClanController.MyClanInstance.MyRole > target.Role;
        }

        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
                // Always sets Member, whatever higher role the target held.
                return MenuContext.ClanController.MyClanInstance.UpdateClanMemberRole(_target.Player.Id,
                    ClanRole.Member, OnSuccess,
                    OnError);
        }
    }

    /// <summary>
    /// Hands clan leadership to another member after confirmation.
    /// </summary>
    public class MakeLeaderAction : ButtonAction<ClanPlayerProfileWrapper>
    {
        #region Locale strings

        private ButtonForPopupParameters _buttonParametrs;
        private const string _changeOwnerButtonTag = "clan/button_make_leader";
        private const string _alarmMakeOwnerTag = "clan/confirm_promote_to_leader";

        #endregion

        public MakeLeaderAction() : base(true)
        {
            _buttonParametrs = new ButtonForPopupParameters()
            {
                Text = Localization.GetText(_changeOwnerButtonTag),
                ButtonAction = this,
                Decision = ButtonDecisionColor.Neutral
            };
        }

        public override int ActionWeight
        {
            get { return 0; }
        }

        public override string ConfirmText
        {
            get
            {
                return Localization.GetFormattedText(_alarmMakeOwnerTag, _target.Player.Name);
            }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override void Bind(ClanPlayerProfileWrapper target, string source)
        {
            _target = target;
        }

        public override bool IsAllowed(ClanPlayerProfileWrapper target)
        {
            // Only an Owner sees this, and only on an Officer of the same clan, so a Member must
            // be promoted by PromoteMemberAction first.
            return MenuContext.ClanController.IsInited &&
                target.Player.Id != Player.id &&
                MenuContext.ClanController.IsClanMember &&
                target.Role == ClanRole.Officer &&
                MenuContext.ClanController.MyClanInstance.Id == target.Clan.Details.Id &&
                MenuContext.ClanController.MyClanInstance.MyRole == ClanRole.Owner;
        }

        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            // The new leader's id is all that is sent; the request does not pass a role for the
            // current owner.
            return MenuContext.ClanController.MyClanInstance.ChangeClanLeader(_target.Player.Id, OnSuccess,
                OnError);
        }
    }

    /// <summary>
    /// Opens the bank screen to send a gift to a clanmate.
    /// </summary>
    public class SendPresentAction : ButtonAction<ClanPlayerProfileWrapper>
    {
        #region Locale Strings
        private ButtonForPopupParameters _buttonParametrs;
        private const string _presentButtonTag = "clan/button_make_gift";

        #endregion

        public SendPresentAction() : base(false)
        {
            _buttonParametrs = new ButtonForPopupParameters()
            {
                Text = Localization.GetText(_presentButtonTag),
                Decision = ButtonDecisionColor.Good,
                ButtonAction = this
            };
        }

        public override int ActionWeight
        {
            get { return 5; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        /// <summary>
        /// Stores only the target, and on the post-combat screen also captures the battle id from
        /// MatchLogger, which Execute passes to the bank screen.
        /// </summary>
        public override void Bind(ClanPlayerProfileWrapper target, string source)
        {
            _target = target;
            if (MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.ScreenType == ScreensManager.Screens.PostCombat)
            {
                _battleId = MatchLogger.info.battleId;
            }
        }

        public override bool IsAllowed(ClanPlayerProfileWrapper target)
        {
            // Both the target and the viewer's controller must report gifts available; the target
            // must be another member of the viewer's clan, and the current screen must not be the
            // matchmaking screen.
            return MenuContext.ClanController.IsInited &&
                   target.Player.Id != Player.id && 
                   MenuContext.ClanController.IsClanMember && 
                   target.GiftsAvailable && 
                   MenuContext.ClanController.GiftsAvailable && 
                   target.Role > ClanRole.None &&
                   MenuContext.ClanController.MyClanInstance.Id == target.Clan.Details.Id && !(MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen is MatchmakingScreen);
        }

        /// <summary>
        /// Opens the bank screen directly, reports success at once and returns null because no
        /// request is pending.
        /// </summary>
        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            MoneyController.ShowBankClanmate(_target.Player.Id,
                _target.Player.Name, _battleId, false);
            OnSuccess();
            return null;
        }

        /// <summary>
        /// false keeps the popup open after the click.
        /// </summary>
        public override bool ShouldPopupClose
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Non-clickable "clan full" label for a clan candidate; no ButtonAction is set and the locked
    /// button prefab is used.
    /// </summary>
    public class ClanIsFull : ButtonAction<ClanCandidateWrapper>
    {
        #region Locale Strings

        private ButtonForPopupParameters _buttonParametrs;
        private const string _clanIsFullTag = "clan/button_clan_full";
        private const string ClanIsFullButtonPrefab = "UI/Popups/LockedButtonForPopup";

        #endregion

        public ClanIsFull() : base(false)
        {
            _buttonParametrs = new ButtonForPopupParameters()
            {
                Text = Localization.GetText(_clanIsFullTag),
                PrefabPath = ClanIsFullButtonPrefab
            };
        }

        public override int ActionWeight
        {
            get { return 0; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override bool IsAllowed(ClanCandidateWrapper target)
        {
            if (!MenuContext.ClanController.IsInited)
                return false;
            // A candidate without its own Capacity falls back to the global maximum from
            // ClanSettings.
            var capacity = target.Capacity ?? ClanController.ClanSettings.MaxClanParticipantsCount;

            // Full means ParticipantsCount >= capacity: with capacity 20, 20 or 21 participants
            // show the label and 19 does not. Players already in a clan never see it.
            return !MenuContext.ClanController.IsClanMember && (capacity < target.ParticipantsCount ||
                                                                      target.ParticipantsCount == capacity);
        }

        /// <summary>
        /// A label, not an action: Execute only reports an error and returns null.
        /// </summary>
        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            OnError();
            return null;
        }
    }

    /// <summary>
    /// Locked label showing a candidate's score when it is below the clan's minimum rating.
    /// </summary>
    public class NotFullfillsClanRequirements : ButtonAction<ClanCandidateWrapper>
    {
        #region Locale Strings

        private ButtonForPopupParameters _buttonParametrs;
        private const string LockedButtonPrefab = "UI/Popups/LockedMinRatingButtonForPopup";
        #endregion

        public NotFullfillsClanRequirements() : base(false)
        {
        }

        public override int ActionWeight
        {
            get { return 1; }
        }

        /// <summary>
        /// The parameters depend on the bound candidate, so they are built here rather than in the
        /// constructor; ButtonParameters stays null until Bind runs.
        /// </summary>
        public override void Bind(ClanCandidateWrapper target, string source)
        {
            base.Bind(target, source);
            _buttonParametrs = new ButtonForPopupParameters()
            {
                Text = _target.Candidate.League.Scores.ToString(),
                PrefabPath = LockedButtonPrefab
            };
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override bool IsAllowed(ClanCandidateWrapper target)
        {
            // Shown only to players outside a clan whose score is below the minimum, e.g. 950
            // against a minimum of 1000.
            return !MenuContext.ClanController.IsClanMember && target.Candidate.League.Scores < target.CandidateMinimalRating;
        }

        /// <summary>
        /// Label only: Execute reports an error and returns null.
        /// </summary>
        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            OnError();
            return null;
        }
        
    }

    /// <summary>
    /// Profile button on a membership request; it works through OnClick rather than through
    /// Execute, since ButtonAction is null.
    /// </summary>
    public class ProfileMemberOnClanRequestAction : ButtonAction<ClanRequestsOfMembership>
    {
        #region Locale strings

        private ButtonForPopupParameters _buttonParametrs;
        private const string _profileButtonTag = "profile/button_profile";
        #endregion

        public ProfileMemberOnClanRequestAction() : base(true)
        {
            _buttonParametrs = new ButtonForPopupParameters
            {
                Text = Localization.GetText(_profileButtonTag),
                ButtonAction = null,
                OnClick = () =>
                {
                    // The lambda reads _target when clicked, not when the constructor runs, so it
                    // opens the profile of whichever request is bound at that moment.
                    var param = new Dictionary<string, string>();
                    param.Add("player_id", _target.Requester.Id);
                    UIScreen.Show(ScreensManager.Screens.Profile, param);
                },
                Decision = ButtonDecisionColor.Neutral
            };
        }

        public override int ActionWeight
        {
            get { return 1; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        /// <summary>
        /// Nothing to send; Execute just reports success.
        /// </summary>
        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            OnSuccess();
            return null;
        }
    }
    
    /// <summary>
    /// Profile button on an invite entry, opening the invited player's profile.
    /// </summary>
    public class ProfileMemberOnInviteToClanAction : ButtonAction<InviteToClan>
    {
        #region Locale strings

        private ButtonForPopupParameters _buttonParametrs;
        private const string _profileButtonTag = "profile/button_profile";
        #endregion

        public ProfileMemberOnInviteToClanAction() : base(true)
        {
            _buttonParametrs = new ButtonForPopupParameters
            {
                Text = Localization.GetText(_profileButtonTag),
                ButtonAction = null,
                OnClick = () =>
                {
                    var param = new Dictionary<string, string>();
                    // Uses InvitedPlayer, the receiver of the invite, read at click time from the
                    // bound target.
                    param.Add("player_id", _target.InvitedPlayer.Id);
                    UIScreen.Show(ScreensManager.Screens.Profile, param);
                },
                Decision = ButtonDecisionColor.Neutral
            };
        }

        public override int ActionWeight
        {
            get { return 0; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            OnSuccess();
            return null;
        }
    }
    
    
    /// <summary>
    /// Profile button on a received invite, opening the inviting clan's owner.
    /// </summary>
    public class ProfileMemberOnPlayerInviteToClanAction : ButtonAction<PlayerInviteToClan>
    {
        #region Locale strings

        private ButtonForPopupParameters _buttonParametrs;
        private const string _profileButtonTag = "profile/button_profile";
        #endregion

        public ProfileMemberOnPlayerInviteToClanAction() : base(true)
        {
            _buttonParametrs = new ButtonForPopupParameters
            {
                Text = Localization.GetText(_profileButtonTag),
                ButtonAction = null,
                OnClick = () =>
                {
                    var param = new Dictionary<string, string>();
                    // The profile shown is the clan owner's, not the sender of the invite.
                    param.Add("player_id", _target.Clan.Owner.Id);
                    UIScreen.Show(ScreensManager.Screens.Profile, param);
                },
                Decision = ButtonDecisionColor.Neutral
            };
        }

        public override int ActionWeight
        {
            get { return 1; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            OnSuccess();
            return null;
        }
    }
    
    /// <summary>
    /// Profile button on the player's own request to a clan, also opening that clan's owner.
    /// </summary>
    public class ProfileMemberOnPlayerRequestToClanAction : ButtonAction<PlayerRequestToClan>
    {
        #region Locale strings

        private ButtonForPopupParameters _buttonParametrs;
        private const string _profileButtonTag = "profile/button_profile";
        #endregion

        public ProfileMemberOnPlayerRequestToClanAction() : base(true)
        {
            _buttonParametrs = new ButtonForPopupParameters
            {
                Text = Localization.GetText(_profileButtonTag),
                ButtonAction = null,
                OnClick = () =>
                {
                    var param = new Dictionary<string, string>();
                    param.Add("player_id", _target.Clan.Owner.Id);
                    UIScreen.Show(ScreensManager.Screens.Profile, param);
                },
                Decision = ButtonDecisionColor.Neutral
            };
        }

        public override int ActionWeight
        {
            get { return 0; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            OnSuccess();
            return null;
        }
    }

    /// <summary>
    /// Invites a clanmate into the viewer's squad from the squad or post-combat screen.
    /// </summary>
    public class InvitePlayerToSquad : ButtonAction<ClanPlayerProfileWrapper>
    {
        #region Locale strings
        private ButtonForPopupParameters _buttonParametrs;
        private const string _inviteToSquad = "squad/contectmenu_button_invite";
        #endregion

        public InvitePlayerToSquad() : base(false)
        {
            _buttonParametrs = new ButtonForPopupParameters
            {
                Text = Localization.GetText(_inviteToSquad),
                Decision = ButtonDecisionColor.Neutral,
                ButtonAction = this
            };
        }

        public override int ActionWeight
        {
            get { return 0; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override bool IsAllowed(ClanPlayerProfileWrapper target)
        {
            // Needs the core UI, a squad or post-combat screen (matched by GameObject name), an
            // active squad led by the viewer, a target not already in it, and fewer than 6
            // potential players, so at 6 the button hides.
            return MenuContext.CoreGameUI.IsPresent && (MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen is SquadScreen || MenuContext.CoreGameUI.UIRoot.ScreensManager.currentScreen.gameObject.name.Contains("PostCombat")) &&
                PlayerContext.SquadManager != null &&
                SquadManager.HasActiveSquad &&
                PlayerContext.SquadManager.Squad.IsLeader(Player.id) &&
                !PlayerContext.SquadManager.Squad.InSquad(target.Player.Id) &&
                PlayerContext.SquadManager.Squad.SquadPotentialPlayersCount < 6;
        }

        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            // Invites with Relation.Friend and passes null as the error callback, so OnError is
            // never forwarded to the squad manager.
            return PlayerContext.SquadManager.Invite(_target.Player.Id, Relation.Friend,
                    OnSuccess, null);
        }
    }

    /// <summary>
    /// Loading placeholder using a spinner prefab with no text, shown only until the clan
    /// controller is initialized.
    /// </summary>
    public class Loading : ButtonAction<ClanPlayerProfileWrapper>
    {
        #region Locale Strings

        private ButtonForPopupParameters _buttonParametrs;
        private const string _clanIsFullTag = "clan/button_clan_full";
        private const string LoadingButtonPrefab = "UI/Popups/LoadingButtonForPopup";

        #endregion

        public Loading() : base(false)
        {
            _buttonParametrs = new ButtonForPopupParameters()
            {
                PrefabPath = LoadingButtonPrefab
            };
        }

        public override int ActionWeight
        {
            get { return 0; }
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override bool IsAllowed(ClanPlayerProfileWrapper target)
        {
            return !MenuContext.ClanController.IsInited;
        }

        /// <summary>
        /// A placeholder has nothing to execute, so it reports an error and returns null.
        /// </summary>
        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            OnError();
            return null;
        }

    }
    
    /// <summary>
    /// Label showing a clan candidate's minimum rating; IsAllowed always returns true.
    /// </summary>
    public class MinRatingLabel : ButtonAction<ClanCandidateWrapper>
    {
        #region Locale Strings
        private ButtonForPopupParameters _buttonParametrs;
        private const string ButtonPrefab = "UI/Popups/MinRatingButtonForPopup";
        #endregion

        public MinRatingLabel() : base(false)
        {
        }

        public override int ActionWeight
        {
            get { return 0; }
        }

        /// <summary>
        /// The text depends on the bound candidate's minimum rating, so the parameters are built
        /// here rather than in the constructor.
        /// </summary>
        public override void Bind(ClanCandidateWrapper target, string source)
        {
            base.Bind(target, source);
            _buttonParametrs = new ButtonForPopupParameters()
            {
                Text = _target.CandidateMinimalRating.ToString(),
                PrefabPath = ButtonPrefab
            };
        }

        public override ButtonForPopupParameters ButtonParameters
        {
            get { return _buttonParametrs; }
        }

        public override bool IsAllowed(ClanCandidateWrapper target)
        {
            return true;
        }

        /// <summary>
        /// Label only: Execute reports an error and returns null.
        /// </summary>
        public override Holder Execute(System.Action OnSuccess, System.Action OnError)
        {
            OnError();
            return null;
        }

    }
}
