/*
 * Shows one duel slot row, filled by DuelTeamBlock through SetSlotInfo. That call stores the slot,
 * whether it belongs to the local player's team, and both players' roles. It then switches between
 * the empty and filled looks and updates name and level, leader icon, kick button, invite status
 * text and background alpha. A click raises OnClick and opens the slot player's profile when one
 * exists. The kick button sends one of three DuelManager requests, depending on team and slot
 * state.
 */
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Duels;
using Game.Core;
using Game.Localization;
using GameUI;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

public class DuelTeamListElement : MonoBehaviour
{
    [Header("Slot state")]
    [SerializeField]
    private GameObject _emptyState;
    [SerializeField]
    private GameObject _normalState;
    [SerializeField]
    private GameObject _mySlotFrame;
    [SerializeField]
    private Image _background;

    [Header("Profile info")]
    [SerializeField]
    private GameObject _profileInfo;
    [SerializeField]
    private Text _name;
    [SerializeField]
    private Text _level;
    [SerializeField]
    private ChangeIconById _leaderIcon;

    [Header("Invite status")]
    [SerializeField]
    private Button _kickButton;
    [SerializeField]
    private Text _inviteError;
    [SerializeField]
    private Text _inviteWaiting;

    private DuelSlot _slot;
    private bool _myTeam;
    private DuelInfo.Role _myRole;
    /// <summary>
    /// Updated only for a non-null slot, so an empty slot keeps the previous role; SetKickButton
    /// returns before reading it when the slot is null.
    /// </summary>
    private DuelInfo.Role _slotRole = DuelInfo.Role.None;
    /// <summary>
    /// Replaced by each kick click and released in OnDestroy.
    /// </summary>
    private Holder _kickHolder;
    private const string NoResponseTag = "squad/squadwindow_slot_noresponse";
    private const string RejectedTag = "squad/squadwindow_slot_playerreject";
    private const string IncompatibleVersionTag = "squad/squadwindow_slot_playerwitholdversion";

    #region Init

    public event System.Action OnClick;

    private void OnDestroy()
    {
        Holder.SafeRelease(ref _kickHolder);
    }

    public void SetSlotInfo(DuelSlot slot, bool myTeam)
    {
        // Without a valid duel nothing changes and the previous visuals stay.
        if (!DuelManager.HasValidDuel)
        {
            return;
        }

        _slot = slot;
        _myTeam = myTeam;
        _myRole = PlayerContext.DuelManager.Duel.MyRole;

        if (_slot != null)
        {
            _slotRole = PlayerContext.DuelManager.Duel.PlayerRole(_slot.PlayerId);
            SetLeaderIcon();
        }

        _emptyState.SetActive(_slot == null);
        _normalState.SetActive(_slot != null);

        // Each of these helpers checks for a null slot itself.
        SetNormalState();
        SetKickButton();
        SetInviteState();
    }

    #endregion

    #region UI

    public void OnKickClick()
    {
        if (_myTeam)
        {
            // On the own team, a pending invite is cancelled and a joined member is kicked.
            if (_slot.State == DuelSlot.SlotState.PendingInvite)
            {
              _kickHolder = PlayerContext.DuelManager.CancelMateInvite(_slot.PlayerId);
            }
            else
            {
                _kickHolder = PlayerContext.DuelManager.KickMate(_slot.PlayerId);
            }
        }
        else
        {
            // On the opposing team the button appears only for a slot whose role is
            // TeamLeaderPendingInvite, so it cancels that opponent invite.
            _kickHolder = PlayerContext.DuelManager.CancelOpponentInvite();
        }
    }

    public void OnSlotClick()
    {
        // Raised before the null check, so clicking an empty row still selects the team.
        OnClick.SafeInvoke();

        if (_slot == null ||
            _slot.Profile == null)
        {
            return;
        }

        ClanPlayerBasePopup.Create(new ClanPlayerProfileWrapper(_slot.Profile),
                                   "Duel");
    }

    private void SetNormalState()
    {
        if (_slot == null)
        {
            return;
        }

        // Frame marks the local player's own slot.
        _mySlotFrame.SetActive(_slot.PlayerId == Player.id);
        _profileInfo.SetActive(_slot.Profile != null);

        if (_slot.Profile != null)
        {
            _name.text = _slot.Profile.Player.Name;
            _level.text = _slot.Profile.Player.Level.ToString();
        }
    }

    private void SetLeaderIcon()
    {
        if (_slotRole == DuelInfo.Role.Leader ||
            _slotRole == DuelInfo.Role.TeamLeader)
        {
            // The role name, Leader or TeamLeader, is the icon id.
            ChangeIconById.Change(_slotRole.ToString(), _leaderIcon.gameObject);
            _leaderIcon.gameObject.SetActive(true);
        }
        else
        {
            _leaderIcon.gameObject.SetActive(false);
        }
    }

    private void SetKickButton()
    {
        if (_slot == null)
        {
            _kickButton.gameObject.SetActive(false);
            return;
        }

        // Kick: any role but Member, on the own team, for anyone but the local player. Cancel: any
        // role but Member, on the other team, for a slot with a pending team-leader invite.
        var kick = _myRole != DuelInfo.Role.Member && _myTeam &&
            _slot.PlayerId != Player.id;

        var inviteCancel = _myRole != DuelInfo.Role.Member && !_myTeam &&
                   _slotRole == DuelInfo.Role.TeamLeaderPendingInvite;

        _kickButton.gameObject.SetActive(kick || inviteCancel);
    }

    private void SetInviteState()
    {
        if (_slot == null)
        {
            return;
        }

        // States not listed here leave the status texts and alpha as they were.
        switch (_slot.State)
        {
            case DuelSlot.SlotState.PendingInvite:
                SetWaiting();
                break;
            case DuelSlot.SlotState.ExpiredInvite:
                SetError(NoResponseTag);
                break;
            case DuelSlot.SlotState.RejectedInvite:
                // An incompatible-version rejection gets its own message; any other reason uses
                // the generic rejected text.
                var locKey = _slot.RejectionReason is IncompatibleVersionInviteRejectionReason ?
                    IncompatibleVersionTag : RejectedTag;
                SetError(locKey);
                break;
            case DuelSlot.SlotState.OfflineMember:
            case DuelSlot.SlotState.OnlineMember:
                SetOk();
                break;
        }
    }

    private void SetWaiting()
    {
        _inviteWaiting.gameObject.SetActive(true);
        _inviteError.gameObject.SetActive(false);
        SetBackgroundTransparency(0.5f);
    }

    private void SetError(string locKey)
    {
        _inviteWaiting.gameObject.SetActive(false);
        _inviteError.gameObject.SetActive(true);
        _inviteError.text = Localization.GetText(locKey, false);
        SetBackgroundTransparency(0.5f);
    }

    private void SetOk()
    {
        _inviteWaiting.gameObject.SetActive(false);
        _inviteError.gameObject.SetActive(false);
        // Members in game get alpha 0.4 and others 0.7; waiting and error rows use 0.5.
        SetBackgroundTransparency(_slot.InGame ? 0.4f : 0.7f);
    }


    private void SetBackgroundTransparency(float alphaValue)
    {
        // Only alpha changes; the background's RGB is kept.
        _background.color = new Color(_background.color.r, _background.color.g, _background.color.b, alphaValue);
    }

    #endregion
}
