/*
 * List row for a player who can be invited to a squad: a friend, a clan member or a teammate from
 * the last battle. refreshField resets every icon, then fills the level, name, relation icons and
 * online dot from the data set that matches ElementType, and finally derives an invite state from
 * the active squad. Setting State stores it in the element data and redraws the invite controls
 * through RefreshState. Clicking the add button sends an invite whose callback switches the row to
 * Waiting.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.ApiCommon;
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Api.V1.Players;
using BattleMechs.Client.Api.V1.Squads2;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using GameUI;
using UnityEngine;
using UnityEngine.UI;

public class SquadListElement : BasePlayerListElement
{
    /// <summary>
    /// Handle for the invite request; it is released on every refill and in OnDestroy, so a row
    /// holds at most one.
    /// </summary>
    private Holder _inviteHolder;

    [SerializeField]
    private Transform _relationContainer;
    [SerializeField]
    private Image _yourTeamIcon;
    [SerializeField]
    private Image _enemyTeamIcon;
    [SerializeField]
    private Image _facebookFriend;
    [SerializeField]
    private Image _GCFriend;
    [SerializeField]
    private Image _leaderIcon;
    [SerializeField]
    private Image _officerIcon;

    [SerializeField]
    private Image _levelIcon;
    [SerializeField]
    private Text _levelLabel;
    [SerializeField]
    private Text _nameLabel;

    [SerializeField]
    private Image _leftSideIconGreenPoint;
    [SerializeField]
    private Image _leftSideIconRedPoint;

    [SerializeField]
    private Button _addPlayerIcon;
    [SerializeField]
    private Image _addPlayerPlusIcon;
    [SerializeField]
    private Image _waitingPlayerIcon;
    [SerializeField]
    private HorizontalLayoutGroup _row;

    /// <summary>
    /// Half-transparent white, used for the plus icon while the add button is disabled.
    /// </summary>
    private Color _disabledWhiteColor = new Color(1, 1, 1, 0.5f);

    /// <summary>
    /// Each element starts with its own data object, which Replicate may later replace.
    /// </summary>
    public SquadListElement()
    {
        ElementData = new SquadListElementData();
    }

    /// <summary>
    /// State lives in ElementData, so rows sharing one data object through Replicate share their
    /// state; the setter always redraws.
    /// </summary>
    public SquadListElementData.SquadListElementState State
    {
        get { return ((SquadListElementData)ElementData).State; }
        set
        {
            ((SquadListElementData)ElementData).State = value;
            RefreshState();
        }
    }

    public Relation ElementType
    {
        get { return ((SquadListElementData)ElementData).ElementType; }
    }

    /// <summary>
    /// Takes the other element's data object by reference rather than copying it, then rebuilds the
    /// row from it.
    /// </summary>
    public override void Replicate(BaseListElement replicantFather)
    {
        ElementData = ((SquadListElement)replicantFather).ElementData;
        refreshField();
    }

    /// <summary>
    /// The cast throws if the data is not a SquadListElementData.
    /// </summary>
    public override void Replicate(BaseListElementData replicantData)
    {
        ElementData = (SquadListElementData)replicantData;
        refreshField();
    }

    public override void AddedAsComponent()
    {
        refreshField();
    }

    public override void OnAddPlayerClick()
    {
        // SetWaitingState is passed as the invite callback, so the row turns Waiting only when
        // that callback runs.
        _inviteHolder = PlayerContext.SquadManager.Invite(PlayerId, ElementType, SetWaitingState);
    }

    public void OnRowClicked()
    {
        // For a relation not listed below, the wrapper stays null and is passed to the popup as it
        // is.
        ClanPlayerProfileWrapper clanPlayerProfileWrapper = null;
        switch (ElementType)
        {
            case Relation.Friend:
                clanPlayerProfileWrapper = new ClanPlayerProfileWrapper((PlayerProfile)FriendData);
                break;
            case Relation.ClanMember:
            case Relation.Clanmate:
                clanPlayerProfileWrapper = new ClanPlayerProfileWrapper((PlayerProfile)ClanPlayerProfileWrapperData);
                break;
            case Relation.Teammate:
                clanPlayerProfileWrapper = new ClanPlayerProfileWrapper(PlayerFromLastBattleData);
                break;
        }
        ClanPlayerBasePopup.Create(clanPlayerProfileWrapper, "Squads");
    }

    protected override void OnDestroy()
    {
        Holder.SafeRelease(ref _inviteHolder);
        base.OnDestroy();
    }

    public override void RefreshState()
    {
        // Default shows an active add button with a white plus. Waiting swaps the button for the
        // waiting icon. Ready hides both. Disabled keeps the button visible but non-interactive
        // with a dimmed plus, and leaves the waiting icon as it was.
        switch (State)
        {
            case SquadListElementData.SquadListElementState.Default:
                _addPlayerIcon.gameObject.SetActive(true);
                _addPlayerIcon.interactable = true;
                _addPlayerPlusIcon.color = Color.white;
                _waitingPlayerIcon.gameObject.SetActive(false);
                break;
            case SquadListElementData.SquadListElementState.Waiting:
                _waitingPlayerIcon.gameObject.SetActive(true);
                _addPlayerIcon.gameObject.SetActive(false);
                break;
            case SquadListElementData.SquadListElementState.Ready:
                _addPlayerIcon.gameObject.SetActive(false);
                _waitingPlayerIcon.gameObject.SetActive(false);
                break;
            case SquadListElementData.SquadListElementState.Disabled:
                _addPlayerIcon.gameObject.SetActive(true);
                _addPlayerIcon.interactable = false;
                _addPlayerPlusIcon.color = _disabledWhiteColor;
                break;
        }
    }

    private void refreshField()
    {
        // Drops any invite from the previous binding before the row shows new data.
        Holder.SafeRelease(ref _inviteHolder);

        _relationContainer.gameObject.SetActive(true);

        // A left padding of 8 applies while a relation icon shows; clan members without an officer
        // or owner role hide the icon column and get 16 instead.
        _row.padding.left = 8;

        // All relation icons are hidden first, so only the ones chosen below stay visible.
        for (int i = 0; i < _relationContainer.childCount; i++)
        {
            Transform relationIcon = _relationContainer.GetChild(i);
            relationIcon.gameObject.SetActive(false);
        }
        _addPlayerIcon.gameObject.SetActive(false);
        _waitingPlayerIcon.gameObject.SetActive(false);

        _leftSideIconGreenPoint.gameObject.SetActive(false);
        _leftSideIconRedPoint.gameObject.SetActive(false);

        SetTransparency(ElementData.IsOdd);

        // Any relation without a case below keeps this false and shows the red dot.
        bool isOnline = false;

        switch (ElementType)
        {
            case Relation.ClanMember:
            case Relation.Clanmate:
                // Any online state other than Offline counts as online.
                isOnline = ClanPlayerProfileWrapperData.Player.PlayerOnlineState != PlayerOnlineState.Offline;
                _levelLabel.text = ClanPlayerProfileWrapperData.Player.Level.ToString();
                _nameLabel.text = ClanPlayerProfileWrapperData.Player.Name;

                switch (ClanPlayerProfileWrapperData.Role)
                {
                    case ClanRole.Officer:
                        _officerIcon.gameObject.SetActive(true);
                        break;
                    case ClanRole.Owner:
                        _leaderIcon.gameObject.SetActive(true);
                        break;
                    default:
                        _relationContainer.gameObject.SetActive(false);
                        _row.padding.left = 16;
                        break;
                }
                break;
            case Relation.Friend:
                _levelLabel.text = FriendData.Player.Level.ToString();
                isOnline = FriendData.Player.PlayerOnlineState != PlayerOnlineState.Offline;
                if (FriendData.Clan != null)
                {
                    // A friend in a clan is labelled with the clan abbreviation first; for
                    // example, abbreviation ABC and name P1 give "[ABC] P1".
                    _nameLabel.text = "[" + FriendData.Clan.Details.Abbreviation + "] " + FriendData.Player.Name;
                }
                else
                {
                    _nameLabel.text = FriendData.Player.Name;
                }

                // A friend with the FacebookFriend bit set in IdentityMask gets _facebookFriend;
                // every other friend gets _GCFriend.
                if ((FriendData.IdentityMask & FriendType.FacebookFriend) != 0)
                {
                    _facebookFriend.gameObject.SetActive(true);
                }
                else
                {
                    _GCFriend.gameObject.SetActive(true);
                }
                break;
            case Relation.Teammate:
                _levelLabel.text = PlayerFromLastBattleData.Player.Level.ToString();
                // This name is overwritten below, with or without a clan prefix.
                _nameLabel.text = PlayerFromLastBattleData.Player.Name;
                isOnline = PlayerFromLastBattleData.Player.PlayerOnlineState != PlayerOnlineState.Offline;
                // The teammate flag picks the your-team icon when true and the enemy-team icon
                // when false.
                SetTeammate(PlayerFromLastBattleData.Teammate);
                if (PlayerFromLastBattleData.Clan != null)
                {
                    _nameLabel.text = "[" + PlayerFromLastBattleData.Clan.Details.Abbreviation + "] "
                        + PlayerFromLastBattleData.Player.Name;
                }
                else
                {
                    _nameLabel.text = PlayerFromLastBattleData.Player.Name;
                }
                break;
        }

        _leftSideIconGreenPoint.gameObject.SetActive(isOnline);
        _leftSideIconRedPoint.gameObject.SetActive(!isOnline);

        CheckState();
    }

    private void CheckState()
    {
        // With no squad manager or no active squad, the state is left unchanged, so the invite
        // controls hidden above stay hidden.
        if (PlayerContext.SquadManager == null || !SquadManager.HasActiveSquad)
        {
            return;
        }
        SquadSlot slot = PlayerContext.SquadManager.Squad.GetSlot(PlayerId);
        if (slot == null)
        {
            // A player who is not in the squad can be invited only while fewer than 6 potential
            // players exist; for example, 5 gives Default and 6 gives Disabled.
            State = PlayerContext.SquadManager.Squad.SquadPotentialPlayersCount < 6
                ? SquadListElementData.SquadListElementState.Default
                : SquadListElementData.SquadListElementState.Disabled;
            return;
        }

        // Rejected, expired and unlisted slot types allow a new invite, a pending invite shows
        // Waiting, and any member, online or offline, is Ready.
        switch (slot.Type)
        {
            case SquadSlot.SlotType.PendingInvite:
                State = SquadListElementData.SquadListElementState.Waiting;
                break;
            case SquadSlot.SlotType.RejectedInvite:
                State = SquadListElementData.SquadListElementState.Default;
                break;
            case SquadSlot.SlotType.ExpiredInvite:
                State = SquadListElementData.SquadListElementState.Default;
                break;
            case SquadSlot.SlotType.OfflineMember:
            case SquadSlot.SlotType.OnlineMember:
                State = SquadListElementData.SquadListElementState.Ready;
                break;
            default:
                State = SquadListElementData.SquadListElementState.Default;
                break;
        }
    }

    private void SetWaitingState()
    {
        State = SquadListElementData.SquadListElementState.Waiting;
    }

    private void SetTeammate(bool state)
    {
        if (state)
        {
            _yourTeamIcon.gameObject.SetActive(true);
        }
        else
        {
            _enemyTeamIcon.gameObject.SetActive(true);
        }
    }
}
