/*
 * Shows one team of the current duel as a fixed list of six slot rows. Start builds the rows from
 * a prefab and subscribes to duel-changed mail. It then runs SetTeam and Refresh once, and each
 * DuelChangedLocalMessage runs the same pair again. SetTeam must come first, because Refresh reads
 * the _team it picks by _teamIndex and the toggle and header state it sets from the local player's
 * role. Invites by id go from the popup to OnIdSelect and SendOpponentInvite. The returned handle
 * in _inviteByIdHolder decides whether the invite button shows its waiting state.
 */
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Duels;
using Game.Core;
using Game.Mail;
using Game.Mail.DuelMailMessages;
using GameUI;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

public class DuelTeamBlock : MonoBehaviour, IMailSubscriber<DuelChangedLocalMessage>
{
    [Header("Common fields")]
    [SerializeField]
    private RectTransform _content;
    [SerializeField]
    private RectTransform _scrollRectTransform;
    [SerializeField]
    private ScrollRect _scrollRect;

    [SerializeField]
    private GameObject _panelRed;
    [SerializeField]
    private GameObject _panelBlue;

    [SerializeField]
    private Color _colorTextRed;
    [SerializeField]
    private Color _colorTextBlue;

    [SerializeField]
    private Text _titleRed;
    [SerializeField]
    private Text _titleBlue;

    [SerializeField]
    private GameObject _ready;

    /// <summary>
    /// Team index in the duel; passed to TeamByIndex and compared with the service's
    /// SelectedTeamNumber, so each block in a scene needs its own value.
    /// </summary>
    [SerializeField]
    private int _teamIndex;

    [Header("Invite-by-id fields")]
    [SerializeField]
    private GameObject _inviteByIdPanel;
    [SerializeField]
    private Button _inviteByIdButton;
    [SerializeField]
    private Text _inviteButtonText;
    [SerializeField]
    private GameObject _inviteLoadingAnimation;

    [Header("Arrows and fade")]
    [SerializeField]
    private GameObject _topArrow;
    [SerializeField]
    private GameObject _bottomArrow;
    [SerializeField]
    private CanvasGroup _topFade;
    [SerializeField]
    private CanvasGroup _bottomFade;

    [Header("Selection fields")]
    [SerializeField]
    private Image _selectionFrame;
    [SerializeField]
    private Toggle _toggle;

    /// <summary>
    /// Rows created in Start; ClearList and RefreshMemberList index _items only up to this count,
    /// so a team with more slots shows just the first six.
    /// </summary>
    private const int TeamSlotsCount = 6;
    private const string ItemPrefabPath = "UI/ListElements/DuelTeamInfoElement";
    private const string HeaderPanelSelectedTag = "selected";
    private const string HeaderPanelNormalTag = "normal";

    /// <summary>
    /// Stays null until SetTeam runs while a valid duel exists; Refresh clears the list in that
    /// case.
    /// </summary>
    private DuelTeam _team;

    private List<DuelTeamListElement> _items = new List<DuelTeamListElement>();

    /// <summary>
    /// Handle of the pending invite-by-id request; SetInviteByIdState checks it with
    /// Holder.SafeCheck to restore the waiting visuals after a refresh.
    /// </summary>
    private Holder _inviteByIdHolder;

    /// <summary>
    /// Kept so OnDestroy can stop the end-of-frame check if the block is destroyed first; set back
    /// to null once the check has run.
    /// </summary>
    private Coroutine _waitFoEndOfFrame;

    #region Private

    private void Start()
    {
        for (var i = 0; i < TeamSlotsCount; i++)
        {
            // Each row's OnClick is wired to OnPanelContentClick, so clicking any row can select
            // this team.
            var element = UIUtils.InstantinateElement(ItemPrefabPath).GetComponent<DuelTeamListElement>();
            element.OnClick += OnPanelContentClick;

            _items.Add(element);

            var rt = element.GetComponent<RectTransform>();
            rt.SetParent(_content, false);
        }

        MailMessenger.Subscribe(this);

        // SetTeam before Refresh: Refresh returns early with an empty list while _team is null.
        SetTeam();
        Refresh();

        // Hide arrows if content less then scrollRect
        _waitFoEndOfFrame = ApplicationContext.CoroutineRunner.ExecuteAtEndOfFrame(() =>
        {
            if (_content.rect.height <= _scrollRectTransform.rect.height)
            {
                HideArrows();
            }
            // Cleared so OnDestroy does not stop a coroutine that has already finished.
            _waitFoEndOfFrame = null;
        });
    }

    private void OnDestroy()
    {
        MailMessenger.Unsubscribe(this);

        if (_waitFoEndOfFrame != null)
        {
            ApplicationContext.CoroutineRunner.Stop(_waitFoEndOfFrame);
            _waitFoEndOfFrame = null;
        }

        Holder.SafeRelease(ref _inviteByIdHolder);
    }

    public void MailReceived(DuelChangedLocalMessage message)
    {
        SetTeam();
        Refresh();
    }

    #endregion

    #region For inheritance

    public void SetTeam()
    {
        // Without a valid duel the previous _team is kept unchanged.
        if (!DuelManager.HasValidDuel)
        {
            return;
        }

        _team = PlayerContext.DuelManager.Duel.TeamByIndex(_teamIndex);
        SetSelectionState();

        // Set selected style for header panel
        SetHeaderSelectedState(_toggle.isOn || !_toggle.interactable);
    }

    #endregion

    #region UI

    // Events

    public void OnInviteByIdClick()
    {
        DuelInviteByIdPopup.Create(OnIdSelect);
    }

    public void OnScrollPositionChanged(Vector2 pos)
    {
        // pos.y is the normalized vertical position, 1 at the top and 0 at the bottom; the top
        // arrow shows once the view leaves the top 10 percent.
        _topArrow.SetActive(pos.y < 0.9f);
        _bottomArrow.SetActive(pos.y > 0.1f);

        // Top fade is min(1, (1 - y) * 10): y = 0.95 gives 0.5 and any y up to 0.9 gives 1. Bottom
        // fade is y * 10 without a clamp here: y = 0.05 gives 0.5.
        _topFade.alpha = (1f - pos.y) * 10f > 1f ? 1f : (1f - pos.y) * 10f;
        _bottomFade.alpha = pos.y * 10f;
    }

    public void MoveTo(float value)
    {
        // Adds value to the content's vertical anchored position; a positive value moves the
        // content up.
        _content.anchoredPosition += new Vector2(0, value);
    }

    public void OnToggleValueChanged(bool state)
    {
        // Only turning on notifies the service; turning off just updates the visuals.
        if (state)
        {
            MenuContext.DuelSquadUiService.ChangeSelectedTeam(_teamIndex);
        }

        _selectionFrame.gameObject.SetActive(state);

        // Gray header panel when click on my team toggle
        var ready = PlayerContext.DuelManager.Duel.CanAddOpponent;
        // When the duel cannot add an opponent the header stays highlighted even with the toggle
        // off.
        SetHeaderSelectedState(state || !ready);
    }

    public void OnPanelContentClick()
    {
        // Selection happens only if the toggle is off and usable, so a row click never deselects
        // the team.
        if (!_toggle.isOn && _toggle.interactable)
        {
            _toggle.isOn = true;
        }
    }

    /// <summary>
    /// Set team visual state for leader, team leader and other roles.
    /// </summary>
    private void SetSelectionState()
    {
        // For the leader the toggle is usable only while an opponent can be added. In that case
        // switch-off is disallowed, so one team stays selected; otherwise the group may have none
        // on.
        if (PlayerContext.DuelManager.Duel.MyRole == DuelInfo.Role.Leader)
        {
            _toggle.interactable = PlayerContext.DuelManager.Duel.CanAddOpponent;
            _toggle.group.allowSwitchOff = !PlayerContext.DuelManager.Duel.CanAddOpponent;
            _toggle.isOn = _teamIndex == MenuContext.DuelSquadUiService.SelectedTeamNumber;
            _selectionFrame.gameObject.SetActive(_teamIndex == MenuContext.DuelSquadUiService.SelectedTeamNumber);
        }
        else if (PlayerContext.DuelManager.Duel.MyRole == DuelInfo.Role.TeamLeader)
        {
            // A team leader sees the frame only on their own team and cannot change the selection.
            _selectionFrame.gameObject.SetActive(_team.IsMine);
            _toggle.interactable = false;
            _toggle.group.allowSwitchOff = false;
        }
        else
        {
            _selectionFrame.gameObject.SetActive(false);
            _toggle.interactable = false;
            _toggle.group.allowSwitchOff = false;
        }
    }

    /// <summary>
    /// Set selected visual state for backgound header panel.
    /// </summary>
    /// <param name="state"></param>
    private void SetHeaderSelectedState(bool state)
    {
        // Own team uses the blue panel and title, any other team the red ones; the text colour is
        // white when not selected.
        if (_team.IsMine)
        {
            ChangeIconById.Change(state ? HeaderPanelSelectedTag : HeaderPanelNormalTag, _panelBlue);
            _titleBlue.color = state ? _colorTextBlue : Color.white;
        }
        else
        {
            ChangeIconById.Change(state ? HeaderPanelSelectedTag : HeaderPanelNormalTag, _panelRed);
            _titleRed.color = state ? _colorTextRed : Color.white;
        }
    }

    private void HideArrows()
    {
        // Turning off the ScrollRect stops scrolling as well as hiding the arrows and fades.
        _scrollRect.enabled = false;
        _topArrow.SetActive(false);
        _bottomArrow.SetActive(false);
        _topFade.alpha = 0;
        _bottomFade.alpha = 0;
    }

    /// <summary>
    /// Refresh UI state (panels, invite buttons, referesh members lists).
    /// </summary>
    private void Refresh()
    {
        if (_team == null || !DuelManager.HasValidDuel)
        {
            ClearList();
            return;
        }

        // Exactly one of the two panels is active, chosen by IsMine.
        _panelRed.SetActive(!_team.IsMine);
        _panelBlue.SetActive(_team.IsMine);

        RefreshMemberList();
        SetReadyState();
        SetInviteByIdState();
    }

    private void ClearList()
    {
        for (var i = 0; i < TeamSlotsCount; i++)
        {
            _items[i].SetSlotInfo(null, false);
        }
    }

    private void RefreshMemberList()
    {
        if (_team.Slots == null)
        {
            ClearList();
            return;
        }

        for (var i = 0; i < TeamSlotsCount; i++)
        {
            // Slots beyond the team's count show as empty but keep the team's IsMine flag;
            // ClearList passes false instead.
            if (i < _team.Slots.Count)
            {
                _items[i].SetSlotInfo(_team.Slots[i], _team.IsMine);
            }
            else
            {
                _items[i].SetSlotInfo(null, _team.IsMine);
            }
        }
    }

    private void SetReadyState()
    {
        // The ready mark needs at least one slot, so an empty team flagged ready shows nothing.
        _ready.SetActive(_team.Ready && _team.Slots != null && _team.Slots.Count > 0);
    }

    private void SetInviteByIdState()
    {
        var myRole = PlayerContext.DuelManager.Duel.MyRole;

        if (myRole != DuelInfo.Role.Leader)
        {
            _inviteByIdPanel.SetActive(false);
            return;
        }

        // Only the leader sees the panel, and only while this team has no slots and is not ready.
        _inviteByIdPanel.SetActive((_team.Slots == null || _team.Slots.Count <= 0) &&
                                  !_team.Ready);

        // Re-applies the waiting look if an invite request is still held, since a refresh can
        // happen mid-request.
        ChangeWaitIdState(Holder.SafeCheck(_inviteByIdHolder));
    }

    private void OnIdSelect(string id)
    {
        // A null or empty id sends nothing.
        if (string.IsNullOrEmpty(id))
        {
            return;
        }

        // The button is disabled before the request starts, so a second click cannot send another
        // invite meanwhile.
        ChangeWaitIdState(true);
        _inviteByIdHolder = PlayerContext.DuelManager.SendOpponentInvite(id, Relation.Any,
            () =>
        {
            // On success only the handle is released; the button leaves its waiting state the next
            // time SetInviteByIdState runs and SafeCheck fails.
            Holder.SafeRelease(ref _inviteByIdHolder);
        },
            (status, code, message) =>
        {
            // On failure the waiting state is reset only while the handle is still held; the
            // handle is then released and an error popup is shown for the returned code.
            if (Holder.SafeCheck(_inviteByIdHolder))
            {
                ChangeWaitIdState(false);
            }

            Holder.SafeRelease(ref _inviteByIdHolder);
            GameUI.DuelErrorPopup.CreateInviteSendError(code);
        });
    }

    private void ChangeWaitIdState(bool isWaiting)
    {
        // The loading animation replaces the button label while waiting, and the button cannot be
        // pressed.
        _inviteLoadingAnimation.SetActive(isWaiting);
        _inviteButtonText.gameObject.SetActive(!isWaiting);
        _inviteByIdButton.interactable = !isWaiting;
    }

    #endregion
}
