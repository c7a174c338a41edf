/*
 * Shows one player row in the duel invite list (a friend, a clan member or a player from the last
 * battle) and lets the user invite that player as a teammate or an opponent. Replicate stores the
 * row data. RefreshField then fills the name, level, online dot and relation icons from the branch
 * of DuelListElementData that matches ElementType, and finishes by calling RefreshState.
 * RefreshState reads the current duel to choose between the waiting indicator and an add button.
 * It runs again on every DuelChangedLocalMessage or DuelSelectedTeamChangedMessage, through
 * subscriptions made in Awake and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using BattleMechs.Client.Api.V1.Duels;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;
using GameUI;
using Game.Mail;
using Game.Core;
using Game.Mail.DuelMailMessages;
using Scripts.Utils;
using BattleMechs.Client.Message;
using BattleMechs.Client;


public class DuelListElement : BasePlayerListElement, Game.Mail.IMailSubscriber<DuelChangedLocalMessage>, Game.Mail.IMailSubscriber<DuelSelectedTeamChangedMessage>
{
	[Header("Common info")]
	[SerializeField]
	private Text _nameLabel;
	[SerializeField]
	private Image _leftSideIconGreenPoint;
	[SerializeField]
	private Image _leftSideIconRedPoint;
	[SerializeField]
	private Text _levelLabel;
	[SerializeField]
	private GameObject _relationContainer;
	[SerializeField]
	private Image _waiting;

	[Header("Add Buttons")]
	[SerializeField]
	private Button _addMate;
	[SerializeField]
	private Button _addOpponent;

	[Header("Clan data")]
	[SerializeField]
	private Image _officerIcon;
	[SerializeField]
	private Image _leaderIcon;

	[Header("Friend data")]
	[SerializeField]
	private Image _facebookFriend;
	[SerializeField]
	private Image _GCFriend;

	[Header("History data")]
	[SerializeField]
	private Image _yourTeamIcon;
	[SerializeField]
	private Image _enemyTeamIcon;

	/// <summary>
	/// Typed view of ElementData, set by RefreshField; it is null when ElementData is not a
	/// DuelListElementData, and in that case RefreshField logs an error and leaves the widgets
	/// untouched.
	/// </summary>
	private DuelListElementData _data;
	/// <summary>
	/// Handle of the invite request this row has in flight; each new invite releases the previous
	/// handle before storing its own.
	/// </summary>
	private Holder _inviteHolder;

	/// <summary>
	/// Casts ElementData directly instead of reading _data, so it works before RefreshField has run
	/// but throws when the data has another type.
	/// </summary>
	public Relation ElementType
	{
		get { return ((DuelListElementData)ElementData).ElementType; }
	}

	/// <summary>
	/// Which single add button a row shows: Mate when the squad UI cannot add an opponent, Opponent
	/// otherwise.
	/// </summary>
	private enum InvintationState
	{
		Mate,
		Opponent
	}

	/// <summary>
	/// Takes the data reference of another row, then redraws every field from it.
	/// </summary>
	public override void Replicate(BaseListElement replicantFather)
	{
		ElementData = ((DuelListElement)replicantFather).ElementData;
		RefreshField();
	}

	public override void Replicate(BaseListElementData replicantData)
	{
		ElementData = (DuelListElementData)replicantData;
		RefreshField();
	}

	public void MailReceived(DuelChangedLocalMessage message)
	{
		RefreshState();
	}

	public void MailReceived(DuelSelectedTeamChangedMessage message)
	{
		RefreshState();
	}

	/// <summary>
	/// Wraps the profile branch that matches ElementType for the player popup; for any other
	/// relation, target stays null and the popup is created with null.
	/// </summary>
	public void OnRowClicked()
	{
		ClanPlayerProfileWrapper target = null;
		switch (_data.ElementType)
		{
			case Relation.Friend:
				target = new ClanPlayerProfileWrapper(_data.Friend);
				break;
			case Relation.ClanMember:
				target = new ClanPlayerProfileWrapper(_data.ClanPlayerProfileWrapperData);
				break;
			case Relation.LastBattleMember:
				target = new ClanPlayerProfileWrapper(_data.PlayerFromLastBattleData);
				break;
		}
		ClanPlayerBasePopup.Create(target, "Duel");
	}

	/// <summary>
	/// The button is disabled before sending so a second tap cannot send a duplicate invite; only
	/// the failure callback or a later RefreshState makes it clickable again.
	/// </summary>
	public void OnAddMateClick()
	{
		_addMate.interactable = false;
		// Drops any earlier request before the field is overwritten with the new one.
		Holder.SafeRelease(ref _inviteHolder);
		_inviteHolder = PlayerContext.DuelManager.SendMateInvite(_data.PlayerId, _data.ElementType, InviteSendSucces, InviteMateSendFail);
	}

	public void OnAddOpponentLeaderClick()
	{
		_addOpponent.interactable = false;
		Holder.SafeRelease(ref _inviteHolder);
		_inviteHolder = PlayerContext.DuelManager.SendOpponentInvite(_data.PlayerId, _data.ElementType, InviteSendSucces, InviteOpponnentSendFail);
	}


	/// <summary>
	/// Only drops the request handle; the button and waiting state are left for RefreshState, which
	/// runs on duel change mail.
	/// </summary>
	private void InviteSendSucces()
	{
		Holder.SafeRelease(ref _inviteHolder);
	}

	/// <summary>
	/// Acts only when Holder.SafeCheck accepts the current handle; it then releases the handle,
	/// re-enables the mate button and shows the invite error that matches the response code.
	/// </summary>
	private void InviteMateSendFail(int status, ResponseError code, ErrorMessage message)
	{
		if (Holder.SafeCheck(_inviteHolder))
		{
			Holder.SafeRelease(ref _inviteHolder);
			_addMate.interactable = true;
			DuelErrorPopup.CreateInviteSendError(code);
		}
	}

	private void InviteOpponnentSendFail(int status, ResponseError code, ErrorMessage message)
	{
		if (Holder.SafeCheck(_inviteHolder))
		{
			Holder.SafeRelease(ref _inviteHolder);
			_addOpponent.interactable = true;
			DuelErrorPopup.CreateInviteSendError(code);
		}
	}

	/// <summary>
	/// Both subscriptions make RefreshState run whenever the duel or the selected team changes.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		MailMessenger.Subscribe<DuelChangedLocalMessage>(this);
		MailMessenger.Subscribe<DuelSelectedTeamChangedMessage>(this);		
	}

	/// <summary>
	/// Unsubscribes and releases any pending invite handle before the base teardown.
	/// </summary>
	protected override void OnDestroy()
	{
		MailMessenger.Unsubscribe<DuelChangedLocalMessage>(this);
		MailMessenger.Unsubscribe<DuelSelectedTeamChangedMessage>(this);		
		Holder.SafeRelease(ref _inviteHolder);
		base.OnDestroy();
	}

	private void RefreshField()
	{
		_data = ElementData as DuelListElementData;
		if (_data == null)
		{
			Debug.LogError("[DuelListElement] data is empty");
			return;
		}

		// IsOdd picks the alternating row transparency.
		SetTransparency(ElementData.IsOdd);
		_relationContainer.gameObject.SetActive(true);
		// Every relation icon is hidden first because a row reused through Replicate may still
		// show icons from its previous data; each branch below turns on only its own icons.
		DisableRelationIcons();
		// Stays false for a relation outside the three handled cases, so such a row shows the red
		// dot.
		bool isOnline = false;
		switch (_data.ElementType)
		{
			case Relation.Friend:
				_levelLabel.text = _data.Friend.Player.Level.ToString();
				isOnline = _data.Friend.Player.PlayerOnlineState != PlayerOnlineState.Offline;
            	// A friend in a clan is shown as "[ABBR] Name", e.g. abbreviation XY and name Bob
            	// give "[XY] Bob"; a friend without a clan shows only the name.
            	_nameLabel.text = _data.Friend.Clan != null ? string.Format("[{0}]", _data.Friend.Clan.Details.Abbreviation) + " " + _data.Friend.Player.Name : _data.Friend.Player.Name;
				// A friend whose identity mask contains the FacebookFriend flag gets the Facebook
				// icon, even when other flags are set too; every other friend gets the _GCFriend
				// icon.
				if ((_data.Friend.IdentityMask & FriendType.FacebookFriend) != 0)
				{
					_facebookFriend.gameObject.SetActive(true);
				}
				else
				{
					_GCFriend.gameObject.SetActive(true);
				}
				break;
			case Relation.ClanMember:
				isOnline = _data.ClanPlayerProfileWrapperData.Player.PlayerOnlineState != PlayerOnlineState.Offline;
				_levelLabel.text = _data.ClanPlayerProfileWrapperData.Player.Level.ToString();
				_nameLabel.text = _data.ClanPlayerProfileWrapperData.Player.Name;
				_officerIcon.gameObject.SetActive(_data.ClanPlayerProfileWrapperData.Role == ClanRole.Officer);
				_leaderIcon.gameObject.SetActive(_data.ClanPlayerProfileWrapperData.Role == ClanRole.Owner);
				// Clan rows hide the history team icons, because DisableRelationIcons does not
				// cover those two.
				_yourTeamIcon.gameObject.SetActive(false);
				_enemyTeamIcon.gameObject.SetActive(false);
				break;
			case Relation.LastBattleMember:
				_levelLabel.text = _data.PlayerFromLastBattleData.Player.Level.ToString();
				_nameLabel.text = _data.PlayerFromLastBattleData.Player.Name;
				isOnline = _data.PlayerFromLastBattleData.Player.PlayerOnlineState != PlayerOnlineState.Offline;
				// Exactly one of the two team icons is shown, depending on whether the player was
				// a teammate.
				_yourTeamIcon.gameObject.SetActive(_data.PlayerFromLastBattleData.Teammate);
				_enemyTeamIcon.gameObject.SetActive(!_data.PlayerFromLastBattleData.Teammate);
				break;
		}

		_leftSideIconGreenPoint.gameObject.SetActive(isOnline);
		_leftSideIconRedPoint.gameObject.SetActive(!isOnline);
		RefreshState();
	}

	private void DisableRelationIcons()
	{
		_facebookFriend.gameObject.SetActive(false);
		_GCFriend.gameObject.SetActive(false);
		_officerIcon.gameObject.SetActive(false);
		_leaderIcon.gameObject.SetActive(false);
	}

	private void RefreshState()
	{
        // Without a valid duel, the buttons and the waiting icon keep whatever state they had.
        if (!DuelManager.HasValidDuel)
        {
			return;
        }
        
        // The mode comes from the squad UI service rather than from this row, so all rows switch
        // between mate and opponent buttons together.
        var invintationState = MenuContext.DuelSquadUiService.CanAddOpponent ? InvintationState.Opponent : InvintationState.Mate;
        bool invitationAllowed = PlayerContext.DuelManager.Duel.MyTeam.InvitationAllowed;
        DuelSlot slot = PlayerContext.DuelManager.Duel.GetPlayerSlot(_data.PlayerId);

		// A player with no slot in the duel is offered an invite.
		if (slot == null)
		{
			Debug.Log("[DuelListElement] this user is not in duel slot");
			SetWaitingState(false, invintationState, invitationAllowed);
			return;
		}

		switch (slot.State)
		{
			// A rejected or expired invite returns the row to the invitable state, so the same
			// player can be invited again.
			case DuelSlot.SlotState.RejectedInvite:
			case DuelSlot.SlotState.ExpiredInvite:
				SetWaitingState(false,  invintationState, invitationAllowed);
				break;
			case DuelSlot.SlotState.PendingInvite:
				SetWaitingState(true,  invintationState, invitationAllowed);
				break;
			// Players already in the duel, online or offline, get neither a button nor the waiting
			// icon.
			case DuelSlot.SlotState.OfflineMember:
			case DuelSlot.SlotState.OnlineMember:
				_waiting.gameObject.SetActive(false);
				_addMate.gameObject.SetActive(false);
				_addOpponent.gameObject.SetActive(false);
				break;
		}
	}

	/// <summary>
	/// While waiting, both buttons are hidden and only the waiting icon shows; otherwise the state
	/// decides which single button appears. The mate button also needs the team's InvitationAllowed
	/// flag to be clickable.
	/// </summary>
	private void SetWaitingState(bool isWaiting, InvintationState state, bool invitationAllowed)
	{
		_waiting.gameObject.SetActive(isWaiting);
		_addMate.gameObject.SetActive(!isWaiting && state == InvintationState.Mate);
		_addMate.interactable = !isWaiting && invitationAllowed;
		_addOpponent.gameObject.SetActive(!isWaiting && state == InvintationState.Opponent);
		_addOpponent.interactable = !isWaiting;
	}
}
