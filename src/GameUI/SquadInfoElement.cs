/*
 * Draws one squad slot card and forwards its clicks. Set reads the slot's player name and level,
 * then picks one visual state from the slot type. Each state method starts with HideAll and
 * enables only its own widgets, and Set adds the own-slot marker and the change-leader button
 * afterwards so they are not hidden again. The kick button hands the stored slot to the callback
 * given to Set, and a panel click either opens the player's profile popup or, on an empty slot of
 * a squad the local player leads, runs ShowInvitePanel.
 */
using BattleMechs.Client.Api.V1.Squads2;
using UnityEngine;
using UnityEngine.UI;
using Game.Localization;
using System;
using Game.Core;

namespace GameUI
{
    public class SquadInfoElement : MonoBehaviour
    {
        private SquadSlot _squadSlot;

        [SerializeField] Text _nickNametext;
        [SerializeField] Text _errorStatusText;
        [SerializeField] Text _waitingStatusText;
        [SerializeField] Text _emptyStateText;
        [SerializeField] Text _level;
        [SerializeField] GameObject _kickButton;

        [SerializeField] Image _background;
        [SerializeField] Image _emptyBackground;
        [SerializeField] Image _mySlot;
        [SerializeField] Image _leaderIcon;
        [SerializeField] GameObject _changeLeaderButton;

        /// <summary>
        /// Starts as a no-op, so a kick click before the first Set does nothing.
        /// </summary>
        System.Action<SquadSlot> _onKickButtonClicked = (a) => { };

        const string _noResponseTag = "squad/squadwindow_slot_noresponse";
        const string _rejectedTag = "squad/squadwindow_slot_playerreject";
        const string _emptySlotMember = "squad/squadwindow_slot_free";
        const string _emptySlotLeader = "squad/squadwindow_slot_inviteplayer";
        const string _incompatibleVersionTag = "squad/squadwindow_slot_playerwitholdversion";

        public void Set(SquadSlot squadSlot, System.Action<SquadSlot> onKickButtonClicked)
        {
            _onKickButtonClicked = onKickButtonClicked;
            _squadSlot = squadSlot;

            // The profile is read before the slot type is checked, so every slot passed here must
            // carry a PlayerProfile with a Player.
            _nickNametext.text = _squadSlot.PlayerProfile.Player.Name;
            _level.text = _squadSlot.PlayerProfile.Player.Level.ToString();
            switch (_squadSlot.Type)
            {
                case SquadSlot.SlotType.PendingInvite:
                    SetToWaitingState();
                    break;
                case SquadSlot.SlotType.RejectedInvite:
                    // A missing rejection reason, or any reason other than an incompatible
                    // version, shows the generic rejected text.
                    if (squadSlot.InviteRejectionReason == null)
                    {
                        SetRedState(_rejectedTag);
                    }
                    else if (squadSlot.InviteRejectionReason is IncompatibleVersionInviteRejectionReason)
                    {
                        SetRedState(_incompatibleVersionTag);
                    }
                    else
                    {
                        SetRedState(_rejectedTag);
                    }
                    break;
                case SquadSlot.SlotType.ExpiredInvite:
                    SetRedState(_noResponseTag);
                    break;
                case SquadSlot.SlotType.OfflineMember:
                case SquadSlot.SlotType.OnlineMember:
                    SetToReadyState();

                    // SetToReadyState shows the kick button whenever the local player leads the
                    // squad; on the leader's own slot it is hidden again and the leader icon is
                    // shown instead.
                    if (squadSlot.IsLeader)
                    {
                        _kickButton.gameObject.SetActive(false);
                        _leaderIcon.gameObject.SetActive(true);
                    }

                    break;
                default:
                    SetEmpty();
                    break;
            }

            if (_squadSlot.PlayerProfile.Player.Id == Player.id)
            {
                _mySlot.gameObject.SetActive(true);
            }

            // Shown only on the local player's own slot, and only when they lead the squad and at
            // least two players are active.
            _changeLeaderButton.gameObject.SetActive((_squadSlot.PlayerProfile.Player.Id == Player.id) && squadSlot.IsLeader && PlayerContext.SquadManager.Squad.SquadActivePlayersCount > 1);
        }

        public void OnKickButtonClick()
        {
            _onKickButtonClicked(_squadSlot);
        }

        /// <summary>
        /// When the slot has no profile, the invite path runs only for the leader of an active
        /// squad; clicks from anyone else do nothing.
        /// </summary>
        public void OnPanelClick()
        {
            if (_squadSlot != null && _squadSlot.PlayerProfile != null)
            {
                ClanPlayerBasePopup.Create(
                    new ClanPlayerProfileWrapper(_squadSlot.PlayerProfile),
                    "SquadScreen");
            }
            else if (SquadManager.HasActiveSquad)
            {
                if (PlayerContext.SquadManager.Squad.IsLeader(Player.id))
                {
                    ShowInvitePanel();
                }
            }
        }

        /// <summary>
        /// Clearing _squadSlot sends later panel clicks down the invite path. With no active squad,
        /// the member text is shown.
        /// </summary>
        public void SetEmpty()
        {
            HideAll();

            _squadSlot = null;

            _emptyBackground.gameObject.SetActive(true);
            _emptyStateText.gameObject.SetActive(true);

            bool isLeader = false;

            if (SquadManager.HasActiveSquad)
            {
                isLeader = PlayerContext.SquadManager.Squad.IsLeader(Player.id);
            }

            _emptyStateText.text = Localization.GetText(isLeader ? _emptySlotLeader : _emptySlotMember);
        }

        public void ShowChangeLeadershipDialog()
        {
            ChangeSquadLeadershipPopup.Create(false, null);
        }

        void ShowInvitePanel()
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.chatUiManager.Close();
        }

        void SetToWaitingState()
        {
            HideAll();
            _nickNametext.gameObject.SetActive(true);
            _waitingStatusText.gameObject.SetActive(true);
            _background.gameObject.SetActive(true);

            SetKickButton();

            SetBGTransparency(0.5f);
        }

        void SetToReadyState()
        {
            HideAll();
            _nickNametext.gameObject.SetActive(true);

            SetKickButton();

            _background.gameObject.SetActive(true);
            // Members who are in a game get alpha 0.4 and other members 0.7; the waiting and red
            // states use 0.5.
            SetBGTransparency(_squadSlot.InGame ? 0.4f : 0.7f);
        }

        void SetRedState(string key)
        {
            HideAll();

            _nickNametext.gameObject.SetActive(true);
            _errorStatusText.gameObject.SetActive(true);

            _background.gameObject.SetActive(true);
            SetKickButton();
            SetBGTransparency(0.5f);

            _errorStatusText.text = Localization.GetText(key);
        }

        /// WARNING: This function must know about all UI parts to remove them
        void HideAll()
        {
            _emptyStateText.gameObject.SetActive(false);
            _nickNametext.gameObject.SetActive(false);
            _errorStatusText.gameObject.SetActive(false);
            _waitingStatusText.gameObject.SetActive(false);
            _kickButton.gameObject.SetActive(false);
            _mySlot.gameObject.SetActive(false);
            _background.gameObject.SetActive(false);
            _emptyBackground.gameObject.SetActive(false);
            _waitingStatusText.gameObject.SetActive(false);
            _leaderIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Keeps the current RGB and replaces only alpha.
        /// </summary>
        void SetBGTransparency(float alphaValue)
        {
            if(_background == null)
            {
                return;
            }

            _background.color = new Color(
                _background.color.r,
                _background.color.g,
                _background.color.b,
                alphaValue);
        }

        /// <summary>
        /// Can only enable the button, and only for the local squad leader; callers run HideAll
        /// first so it starts hidden. Requires a current squad.
        /// </summary>
        void SetKickButton()
        {
            if (PlayerContext.SquadManager.Squad.IsLeader(Player.id))
            {
                _kickButton.gameObject.SetActive(true);
            }
        }
    }
}
