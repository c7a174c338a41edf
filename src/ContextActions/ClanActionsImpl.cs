/*
 * Defines the buttons offered in clan popups for invites and join requests, each as a subclass of
 * the generic ButtonAction over the object the popup shows. Every action builds its localized
 * button parameters once in its constructor with itself as the ButtonAction, decides through
 * IsAllowed whether the button applies to a target, and runs its server call in Execute. Bind must
 * store the target and source before Execute runs, because Execute reads them from fields rather
 * than taking them as arguments. The permission checks read the shared clan controller for
 * membership, role and the pending invite and request records, and each Execute returns the
 * controller's request handle.
 */
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;
using Game.Core;
using GameUI;

namespace ContextActions
{
	/// <summary>
	/// Common state and defaults for a popup button bound to a target of type T.
	/// </summary>
	public abstract class ButtonAction<T> : IAsyncButtonAction
	{
		/// <summary>
		/// When true, IsConfirmable reports that the button needs a confirmation, shown with
		/// ConfirmText.
		/// </summary>
		protected bool _confirmable;
		protected T _target;
		protected string _source;
		protected string _battleId;

		public abstract int ActionWeight { get; }
		public abstract ButtonForPopupParameters ButtonParameters { get; }

		protected ButtonAction(bool confirmable = false)
		{
			_confirmable = confirmable;
		}

		/// <summary>
		/// Must run before Execute, which reads the stored target and passes the source on to the
		/// clan controller.
		/// </summary>
		public virtual void Bind(T target, string source)
		{
			_target = target;
			_source = source;
		}

		/// <summary>
		/// Default permits every target; subclasses narrow it.
		/// </summary>
		public virtual bool IsAllowed(T target)
		{
			return true;
		}

		/// <summary>
		/// Default closes the popup after the button is used.
		/// </summary>
		public virtual bool ShouldPopupClose
		{
			get { return true; }
		}

		public bool IsConfirmable
		{
			get { return _confirmable; }
		}

		/// <summary>
		/// Default confirmation text is empty; subclasses may supply one.
		/// </summary>
		public virtual string ConfirmText
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Starts the server call and returns its handle; OnSuccess or OnError is called when it
		/// finishes.
		/// </summary>
		public abstract Holder Execute(System.Action OnSuccess, System.Action OnError);
	}

	public class SendInviteAction : ButtonAction<ClanPlayerProfileWrapper>
	{
		private readonly ButtonForPopupParameters _buttonParametrs;
		private const string _sendInviteTag = "clan/button_send_invite";

		public SendInviteAction() : base(false)
		{
			// Parameters are built once per instance with the text resolved at construction, and
			// point back to this action so the button can call it.
			_buttonParametrs = new ButtonForPopupParameters
			{
				Text = Game.Localization.Localization.GetText(_sendInviteTag),
				Decision = ButtonDecisionColor.Good,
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

		/// <summary>
		/// Offered only to clan members whose role is Admin or higher, for a target with role None
		/// who has no invite and no live request.
		/// </summary>
		public override bool IsAllowed(ClanPlayerProfileWrapper target)
		{
			if (!MenuContext.ClanController.IsInited)
			{
				return false;
			}

			// Roles are compared as integers, so any role numbered at or above Admin passes.
			if (!MenuContext.ClanController.IsClanMember || (int)MenuContext.ClanController.MyClanInstance.MyRole < (int)ClanRole.Admin)
			{
				return false;
			}

			ClanInviteRequestUnified inviteFromTarget =
				MenuContext.ClanController.MyClanInstance.RequestsAndInvites.Get(target.Player.Id, InviteRequestType.Invite);
			ClanInviteRequestUnified requestFromTarget =
				MenuContext.ClanController.MyClanInstance.RequestsAndInvites.Get(target.Player.Id, InviteRequestType.Request);
			// A request from the target blocks the invite unless that request was canceled, while
			// any invite record blocks it whatever its status.
			return inviteFromTarget == null
				&& (requestFromTarget == null || requestFromTarget.Status == ClanMembershipStatus.Canceled)
				&& target.Role == ClanRole.None;
		}

		public override Holder Execute(System.Action OnSuccess, System.Action OnError)
		{
			// On success a notification popup is shown before the caller's OnSuccess runs; OnError
			// is passed through unchanged.
			return MenuContext.ClanController.MyClanInstance.SendInviteToPlayer(_target.Player.Id, _source,
				() =>
				{
					ClanNotificationPopup.Create(ClanNotificationPopup.ClanStateChangeEvents.ClanInviteSent);
					OnSuccess();
				}, OnError);
		}
	}

	public class CancelInviteAction : ButtonAction<InviteToClan>
	{
		private readonly ButtonForPopupParameters _buttonParametrs;
		private const string _cancelInvitationClanTag = "clan/button_revoke_invite";

		public CancelInviteAction() : base(false)
		{
			_buttonParametrs = new ButtonForPopupParameters
			{
				Text = Game.Localization.Localization.GetText(_cancelInvitationClanTag),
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

		/// <summary>
		/// Offered for any invite whose status is not Canceled.
		/// </summary>
		public override bool IsAllowed(InviteToClan target)
		{
			return target.Status != ClanMembershipStatus.Canceled;
		}

		public override Holder Execute(System.Action OnSuccess, System.Action OnError)
		{
			// Revokes the invite by the invited player's id.
			return MenuContext.ClanController.MyClanInstance.CancelInvite(_target.InvitedPlayer.Id, _source, OnSuccess, OnError);
		}
	}

	public class CancelInviteForPlayerAction : ButtonAction<ClanPlayerProfileWrapper>
	{
		private readonly ButtonForPopupParameters _buttonParametrs;
		private const string _cancelInvitationClanTag = "clan/button_revoke_invite";

		public CancelInviteForPlayerAction() : base(false)
		{
			_buttonParametrs = new ButtonForPopupParameters
			{
				Text = Game.Localization.Localization.GetText(_cancelInvitationClanTag),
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

		/// <summary>
		/// Offered to clan members with Admin role or higher when the target has role None and an
		/// invite to them exists that is not Canceled, so it appears where SendInviteAction does
		/// not.
		/// </summary>
		public override bool IsAllowed(ClanPlayerProfileWrapper target)
		{
			if (!MenuContext.ClanController.IsInited)
			{
				return false;
			}

			if (!MenuContext.ClanController.IsClanMember || (int)MenuContext.ClanController.MyClanInstance.MyRole < (int)ClanRole.Admin)
			{
				return false;
			}

			ClanInviteRequestUnified inviteFromTarget = MenuContext.ClanController.MyClanInstance
				.RequestsAndInvites.Get(target.Player.Id, InviteRequestType.Invite);
			return inviteFromTarget != null
				&& inviteFromTarget.Status != ClanMembershipStatus.Canceled
				&& target.Role == ClanRole.None;
		}

		public override Holder Execute(System.Action OnSuccess, System.Action OnError)
		{
			// Revokes by the player's id, the same call CancelInviteAction makes.
			return MenuContext.ClanController.MyClanInstance.CancelInvite(_target.Player.Id, _source, OnSuccess, OnError);
		}
	}

	public class SendRequestAction : ButtonAction<ClanCandidateWrapper>
	{
		private readonly ButtonForPopupParameters _buttonParametrs;
		private const string _sendRequestClan = "clan/button_send_request";

		public SendRequestAction() : base(false)
		{
			_buttonParametrs = new ButtonForPopupParameters
			{
				Text = Game.Localization.Localization.GetText(_sendRequestClan),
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

		/// <summary>
		/// Offered only to players outside any clan, when no request to the target clan exists, any
		/// invite from it was canceled, a seat is free and the player's league score reaches the
		/// clan's minimum rating.
		/// </summary>
		public override bool IsAllowed(ClanCandidateWrapper target)
		{
			if (MenuContext.ClanController.IsClanMember)
			{
				return false;
			}

			var requestFromTarget = MenuContext.ClanController.RequestsAndInvites.Get(target.Id, InviteRequestType.Request);
			var inviteFromTarget = MenuContext.ClanController.RequestsAndInvites.Get(target.Id, InviteRequestType.Invite);
			// A clan without its own capacity falls back to the global maximum: with a maximum of
			// 50, 49 members still allows the request and 50 does not.
			int? clanCapacity = target.Capacity ?? (int?)ClanController.ClanSettings.MaxClanParticipantsCount;
			return requestFromTarget == null
			 && (inviteFromTarget == null || (inviteFromTarget != null && inviteFromTarget.Status == ClanMembershipStatus.Canceled))
			 && clanCapacity.HasValue && target.ParticipantsCount < clanCapacity &&
			 target.Candidate.League.Scores >= target.CandidateMinimalRating;
		}

		public override Holder Execute(System.Action OnSuccess, System.Action OnError)
		{
			// Shows the request-sent notification before the caller's OnSuccess.
			return MenuContext.ClanController.SendJoinRequest(_target.Id, _source,
				() =>
				{
					ClanNotificationPopup.Create(ClanNotificationPopup.ClanStateChangeEvents.ClanRequestSent);
					OnSuccess();
				}, OnError);
		}
	}

	public class SendRequestForPlayerAction : ButtonAction<ClanPlayerProfileWrapper>
	{
		private readonly ButtonForPopupParameters _buttonParametrs;
		private const string _sendRequestClan = "clan/button_send_request";

		public SendRequestForPlayerAction() : base(false)
		{
			_buttonParametrs = new ButtonForPopupParameters
			{
				Text = Game.Localization.Localization.GetText(_sendRequestClan),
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
			get
			{
				return _buttonParametrs;
			}
		}

		public override bool IsAllowed(ClanPlayerProfileWrapper target)
		{
			if (!MenuContext.ClanController.IsInited)
			{
				return false;
			}

			// The target must have a clan role, since the request goes to the clan the target
			// belongs to.
			if (MenuContext.ClanController.IsClanMember || target.Role == ClanRole.None)
			{
				return false;
			}

			// Records are looked up by the target's clan id, not by the player's id.
			var requestFromTarget = MenuContext.ClanController.RequestsAndInvites.Get(target.Clan.Details.Id, InviteRequestType.Request);
			var inviteFromTarget = MenuContext.ClanController.RequestsAndInvites.Get(target.Clan.Details.Id, InviteRequestType.Invite);
			int? clanCapacity = target.Clan.Details.Capacity ?? (int?)ClanController.ClanSettings.MaxClanParticipantsCount;
			// Adds a level gate that SendRequestAction lacks: the player's level must reach the
			// minimum participant level.
			return ClanController.ClanSettings.MinClanParticipantLevel <= Player.level
			 && requestFromTarget == null
			 && (inviteFromTarget == null || (inviteFromTarget != null && inviteFromTarget.Status == ClanMembershipStatus.Canceled))
			 && clanCapacity.HasValue && target.Clan.Details.ParticipantsCount < clanCapacity;
		}

		public override Holder Execute(System.Action OnSuccess, System.Action OnError)
		{
			return MenuContext.ClanController.SendJoinRequest(_target.Clan.Details.Id, _source,
				() =>
				{
					ClanNotificationPopup.Create(ClanNotificationPopup.ClanStateChangeEvents.ClanRequestSent);
					OnSuccess();
				}, OnError);
		}
	}

	public class CancelRequestAction : ButtonAction<PlayerRequestToClan>
	{
		private readonly ButtonForPopupParameters _buttonParametrs;
		private const string _cancelRequestClan = "clan/button_revoke_request";

		public CancelRequestAction() : base(false)
		{
			_buttonParametrs = new ButtonForPopupParameters
			{
				Text = Game.Localization.Localization.GetText(_cancelRequestClan),
				ButtonAction = this
			};
		}

		public override int ActionWeight
		{
			get { return 1; }
		}

		public override ButtonForPopupParameters ButtonParameters { get { return _buttonParametrs; } }

		public override bool IsAllowed(PlayerRequestToClan target)
		{
			return target.Status != ClanMembershipStatus.Canceled;
		}

		public override Holder Execute(System.Action OnSuccess, System.Action OnError)
		{
			// Cancels by the id of the clan the request was sent to.
			return MenuContext.ClanController.CancelJoinRequest(_target.Clan.Id, _source, OnSuccess, OnError);
		}
	}

	public class CancelRequestForPlayerAction : ButtonAction<ClanPlayerProfileWrapper>
	{
		private readonly ButtonForPopupParameters _buttonParametrs;
		private const string _cancelRequestClan = "clan/button_revoke_request";

		public CancelRequestForPlayerAction() : base(false)
		{
			_buttonParametrs = new ButtonForPopupParameters
			{
				Text = Game.Localization.Localization.GetText(_cancelRequestClan),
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
			if (!MenuContext.ClanController.IsInited)
			{
				return false;
			}

			// Applies only when the player is outside any clan and the target belongs to one.
			if (!MenuContext.ClanController.IsClanMember && target.Role != ClanRole.None)
			{
				var requestFromTarget = MenuContext.ClanController.RequestsAndInvites.Get(target.Clan.Details.Id, InviteRequestType.Request);
				// Only a Pending request qualifies here, whereas CancelRequestForClanAction
				// accepts any status other than Canceled.
				return requestFromTarget != null && requestFromTarget.Status == ClanMembershipStatus.Pending;
			}
			return false;
		}

		public override Holder Execute(System.Action OnSuccess, System.Action OnError)
		{
			return MenuContext.ClanController.CancelJoinRequest(_target.Clan.Details.Id, _source, OnSuccess, OnError);
		}
	}

	public class CancelRequestForClanAction : ButtonAction<ClanCandidateWrapper>
	{
		private readonly ButtonForPopupParameters _buttonParametrs;
		private const string _cancelRequestClan = "clan/button_revoke_request";

		public CancelRequestForClanAction() : base(false)
		{
			_buttonParametrs = new ButtonForPopupParameters
			{
				Text = Game.Localization.Localization.GetText(_cancelRequestClan),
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

		public override bool IsAllowed(ClanCandidateWrapper target)
		{
			// The clan candidate's own id is the key for the request lookup.
			var requestFromTarget = MenuContext.ClanController.RequestsAndInvites.Get(target.Id, InviteRequestType.Request);
			return !MenuContext.ClanController.IsClanMember && requestFromTarget != null && requestFromTarget.Status != ClanMembershipStatus.Canceled;
		}

		public override Holder Execute(System.Action OnSuccess, System.Action OnError)
		{
			return MenuContext.ClanController.CancelJoinRequest(_target.Id, _source, OnSuccess, OnError);
		}
	}

	public class RejectRequestAction : ButtonAction<ClanRequestsOfMembership>
	{
		private readonly ButtonForPopupParameters _buttonParametrs;
		private const string _declineRequest = "clan/button_reject";

		public RejectRequestAction() : base(false)
		{
			_buttonParametrs = new ButtonForPopupParameters
			{
				Text = Game.Localization.Localization.GetText(_declineRequest),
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

		public override bool IsAllowed(ClanRequestsOfMembership target)
		{
			// Needs clan membership with Admin role or higher, and only Pending requests can be
			// rejected.
			return MenuContext.ClanController.IsClanMember && (int)MenuContext.ClanController.MyClanInstance.MyRole >= (int)ClanRole.Admin && target.Status == ClanMembershipStatus.Pending;
		}

		public override Holder Execute(System.Action OnSuccess, System.Action OnError)
		{
			// Resolves the requester's join request with a false flag.
			return MenuContext.ClanController.MyClanInstance.ResolveJoinRequest(_target.Requester.Id, false, _source, OnSuccess, OnError);
		}
	}
}
