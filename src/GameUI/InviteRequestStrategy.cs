/*
 * Fills a clan popup for an invite or membership request. The caption shows a red "rejected"
 * header or a normal title, depending on status. The actions offered depend on whether the local
 * player is a clan member and on the request type. Any other request type leaves the layout
 * unchanged.
 */
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;

using Game.Core;
using Game.Localization;

namespace GameUI
{
	public class InviteRequestStrategy : ClanContextBasePopupStrategy
	{
		private ClanInviteRequestUnified _inviteRequest;
		private const int SpacingForTwoButtons = 30;

		private const string _inviteRejectedTag = "clan/invite_rejected_header";
		private const string _requestRejectedTag = "clan/request_rejected_header";
		private const string _invite = "clan/invite_header";
		private const string _request = "clan/request_header";

		public InviteRequestStrategy(GridButtonsForPopup buttons, ClanInviteRequestUnified inviteRequest, ClanContextBasePopup parentPopup, string source)
			: base(source, parentPopup)
		{
			_inviteRequest = inviteRequest;
			_buttons = buttons;
		}

		public override void BuildLayout()
		{
			// Members see the clan-side view of the request, InviteToClan or
			// ClanRequestsOfMembership. Non-members see the player-side view, PlayerInviteToClan
			// or PlayerRequestToClan. Each `as` cast gives null if targetType is another type.
			if (MenuContext.ClanController.IsClanMember)
			{
				if (_inviteRequest.Type == InviteRequestType.Invite)
				{
					SetInvite();
					GetActions(_inviteRequest.targetType as InviteToClan);
				}
				if (_inviteRequest.Type == InviteRequestType.Request)
				{
					SetRequest();
					GetActions(_inviteRequest.targetType as ClanRequestsOfMembership);
				}
			}
			else
			{
				if (_inviteRequest.Type == InviteRequestType.Invite)
				{
					SetInvite();
					GetActions(_inviteRequest.targetType as PlayerInviteToClan);
				}
				if (_inviteRequest.Type == InviteRequestType.Request)
				{
					SetRequest();
					GetActions(_inviteRequest.targetType as PlayerRequestToClan);
				}
			}
		}

		private void SetInvite()
		{
			if (_inviteRequest.Status == ClanMembershipStatus.Reject)
			{
				SetRedText(_inviteRejectedTag);
			}
			else
			{
				// A pending invite gets 30 units of left padding and spacing, to lay out two
				// buttons.
				_buttons.Padding.left = SpacingForTwoButtons;
				_buttons.Spacing = SpacingForTwoButtons;
				SetTitle(_invite);
			}
		}

		private void SetRequest()
		{
			if (_inviteRequest.Status == ClanMembershipStatus.Reject)
			{
				SetRedText(_requestRejectedTag);
			}
			else
			{
				_parentPopup._captionText.text = Localization.GetText(_request);
				SetTitle(_request);
			}
		}

		/// <summary>
		/// The red caption and the normal caption are never shown together; each setter hides the
		/// other one.
		/// </summary>
		private void SetRedText(string key)
		{
			_parentPopup._captionText.gameObject.SetActive(false);
			_parentPopup._captionTextError.gameObject.SetActive(true);
			_parentPopup._captionTextError.text = Localization.GetText(key);
		}

		private void SetTitle(string key)
		{
			_parentPopup._captionTextError.gameObject.SetActive(false);
			_parentPopup._captionText.gameObject.SetActive(true);
			_parentPopup._captionText.text = Localization.GetText(key);
		}
	}
}
