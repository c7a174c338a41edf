/*
 * Runs the duel lobby screen: map and mode labels, an accordion-driven player list for inviting,
 * and controls that change with the player's duel role. On show, it starts a connection-lost
 * resolver that sends the player to the garage on cancel and hides the loading splash. If there is
 * no valid duel, it shows the duel-is-over popup and stops. Otherwise it subscribes to four duel
 * mail messages and the accordion toggle, then draws map, mode and role. Team leaders and the duel
 * master get the accordion, chat button and an active start button; members get chat opened and
 * the accordion hidden. Hide unsubscribes everything and releases pending holders.
 */
using System;
using BattleMechs.Client;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Game.Mail;
using Game.Mail.DuelMailMessages;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class DuelScreenPart : BaseUIScreenPart, IMailSubscriber<DuelChangedLocalMessage>, IMailSubscriber<DuelMyRoleChangedMessage>, 
        IMailSubscriber<DuelKickedMessage>, IMailSubscriber<DuelIdChangedMessage>
    {
        // Fields
        [Header("Accordion fields")]
        [SerializeField] private DynamicScrollableList _friendList;
        [SerializeField] private Text _emptyLabel;
        [SerializeField] private GameObject _retryPanel;
        [SerializeField] private Accordion _accordeon;
        [SerializeField] private GameObject _loadingState;
        [SerializeField] private PrecombatChatButtonScreenPart _chatButton;

        [Header("Top content")] 
        [SerializeField] private Text _mapName;
        [SerializeField] private Text _modeName;
        [SerializeField] private Button _changeMap;
        [SerializeField] private Button _changeMapTouchZone;
        [SerializeField] private StartBattleButton _gotoBattleButton;

        [Header("Bottom content")]
        [SerializeField] private GameObject _changeLeader;
        
        // Service fields
        private PlayerList _playerList;
        /// <summary>
        /// Holds the pending SetReadyFlag request; both of its callbacks and OnHideActions release
        /// it.
        /// </summary>
        private Holder _readyHolder;
        private Holder _refreshDuelHolder;
        private UniversalPopup _reconnectPopup;
        private ConnectionLostResolver _connectionLostResolver;

        private const string RandomMapLocKey = "duel/duelwindow_randommap";
        private const string MapLocKeyPattern = "map/{0}_name";
        private const string YouAreNotLeaderTag= "duel/dialogs_youarenotleader";
        private const string YouAreLeaderTag = "duel/dialogs_newleader";

        // Button methods
        public void OnLeaveDuelButtonClick()
        {
            // When leadership must be handed over before leaving, the popup runs first with
            // LeaveDuel as its completion callback.
            if (PlayerContext.DuelManager.NeedChangeLeaderBeforeLeaving)
            {
                DuelChangeTeamLeaderPopup.Create(true, LeaveDuel, TryToHandleError);
                return;
            }
            LeaveDuel();
        }

        public void OnChangeMapButtonClick()
        {
            DuelChangePreferencesPopup.Create();
        }

        public void MailReceived(DuelIdChangedMessage message)
        {
            // A new duel id redraws the role controls without any popup.
            if (DuelManager.HasValidDuel)
                UpdateRole(PlayerContext.DuelManager.Duel.MyRole, false);
        }

        public void MailReceived(DuelChangedLocalMessage message)
        {
            // A null duel means the duel ended, so the player gets the duel-is-over popup.
            // Otherwise the map, mode, change-leader button and start button are refreshed; role
            // changes arrive separately through DuelMyRoleChangedMessage.
            if (PlayerContext.DuelManager.Duel == null)
            {
                CreateDuelIsOver();
                return;
            }

            UpdateMapName();
            UpdateModeName();
            SetChangeLeaderButtonState();
            UpdateGoToBattleButton();
        }

        public void MailReceived(DuelMyRoleChangedMessage message)
        {
            // Passing true shows the role-change popup, subject to the admin rule in UpdateRole
            // for members.
            UpdateRole(message.NewRole, true);
        }

        public void MailReceived(DuelKickedMessage message)
        {
            // After the kicked popup is closed, the player is sent to the garage.
            DuelErrorPopup.CreateKicked(message,  () =>
                {
                    MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Garage);
                });
        }

        public void OnRefreshButtonClick()
        {
            _playerList.Refresh();
        }

        public void OnGoToBattleClick()
        {
            // Plain members cannot start the battle, so the click does nothing for them. On
            // success the matchmaking screen opens; on failure the error goes to TryToHandleError.
            // Both paths release the holder and hide the splash.
            if (PlayerContext.DuelManager.Duel != null && PlayerContext.DuelManager.Duel.MyRole != DuelInfo.Role.Member)
            {
                MenuContext.CoreGameUI.ShowLoadingSplash();
                _readyHolder = PlayerContext.DuelManager.SetReadyFlag(() =>
                {
                    Holder.SafeRelease(ref _readyHolder);
                    MenuContext.CoreGameUI.HideLoadingSplash();
                    UIScreen.Show(ScreensManager.Screens.MatchmakingDuel);
                }, (status, error, code) =>
                {
                    Holder.SafeRelease(ref _readyHolder);
                    MenuContext.CoreGameUI.HideLoadingSplash();
                    TryToHandleError(error);
                });
            }
        }

        private void UpdateGoToBattleButton()
        {
            if (!DuelManager.HasValidDuel)
                return;
            
            // DuelMaster and TeamLeader both count as leaders; the second argument says whether
            // the ready flag can currently be set.
            bool myRoleIsLeader = PlayerContext.DuelManager.Duel.MyRole == DuelInfo.Role.DuelMaster ||
                                  PlayerContext.DuelManager.Duel.MyRole == DuelInfo.Role.TeamLeader ;
            
            _gotoBattleButton.OnSateChanged(myRoleIsLeader, PlayerContext.DuelManager.CanSetReadyFlag);
        }

        private void TryToHandleError(ResponseError error)
        {
            Action callback = null;
            // Only PlayerIsNotDuelParticipant gets a callback, which leaves the duel; every other
            // error shows the popup with no callback.
            if (error == ResponseError.PlayerIsNotDuelParticipant)
                callback = LeaveDuel;
            
            DuelErrorPopup.Create(error, callback);
        }

        // Delegates
        public void OnChangeTeamLeaderClick()
        {
            DuelChangeTeamLeaderPopup.Create(false, null, TryToHandleError);
        }

        // API
        protected override void OnShowActions()
        {
            base.OnShowActions();

            // A new resolver is made on every show; OnHideActions unsubscribes it and stops it.
            _connectionLostResolver = new DuelConnectionLostResolver();
            _connectionLostResolver.OnCancel += ShowGarage;
            _connectionLostResolver.Start();

            MenuContext.CoreGameUI.HideLoadingSplash();


            if (!DuelManager.HasValidDuel)
            {
                CreateDuelIsOver();
                return;
            }

            
            MailMessenger.Subscribe<DuelChangedLocalMessage>(this);
            MailMessenger.Subscribe<DuelMyRoleChangedMessage>(this);
            MailMessenger.Subscribe<DuelKickedMessage>(this);
            MailMessenger.Subscribe<DuelIdChangedMessage>(this);

            _accordeon.OnButtonToggled += OnAccordeonButtonToggled;

            UpdateMapName();
            UpdateModeName();
            if (DuelManager.HasValidDuel)
                UpdateRole(PlayerContext.DuelManager.Duel.MyRole, false);
        }

        protected override void OnHideActions()
        {
            if (_connectionLostResolver != null)
            {
                _connectionLostResolver.OnCancel -= ShowGarage;
                _connectionLostResolver.Stop();
            }
            
            MailMessenger.Unsubscribe<DuelChangedLocalMessage>(this);
            MailMessenger.Unsubscribe<DuelMyRoleChangedMessage>(this);
            MailMessenger.Unsubscribe<DuelKickedMessage>(this);
            MailMessenger.Unsubscribe<DuelIdChangedMessage>(this);
            
            if (_accordeon != null)
            {
                _accordeon.OnButtonToggled -= OnAccordeonButtonToggled;
            }

            Holder.SafeRelease(ref _readyHolder);
            Holder.SafeRelease(ref _refreshDuelHolder);
            base.OnHideActions();
        }

        // Private API
        private void UpdateRole(DuelInfo.Role role, bool showChangeRolePopup)
        {
            if (!DuelManager.HasValidDuel)
                return;
            
            // TeamLeader and DuelMaster take the same path. A member's popup appears only when a
            // popup is requested and the duel was made by an admin. Any other role only updates
            // the map controls.
            if (role == DuelInfo.Role.TeamLeader || role == DuelInfo.Role.DuelMaster)
                OnBecomeTeamLeader(showChangeRolePopup);
            else if (role == DuelInfo.Role.Member)
                OnBecomeMember(showChangeRolePopup && PlayerContext.DuelManager.Duel.IsMadeByAdmin);

            // Only the duel master can open the map preferences, through the button or the touch
            // zone.
            _changeMap.gameObject.SetActive(role == DuelInfo.Role.DuelMaster);
            _changeMapTouchZone.interactable = role == DuelInfo.Role.DuelMaster;
        }

        private void UpdateMapName()
        {
            // With no valid duel or an empty location, the random-map text is shown. Otherwise the
            // key is built from the lower-cased location, so "Desert" gives "map/desert_name".
            if (!DuelManager.HasValidDuel || String.IsNullOrEmpty(PlayerContext.DuelManager.Duel.State.DuelPreferences.Location))
            {
                _mapName.text = Localization.GetText(RandomMapLocKey);
                return;
            }

            var mapName = PlayerContext.DuelManager.Duel.State.DuelPreferences.Location.ToLower();
            _mapName.text = Localization.GetText(String.Format(MapLocKeyPattern, mapName), true);
        }

        private void UpdateModeName()
        {
            // Reads the duel without checking it, so callers must first make sure a duel exists,
            // as both call sites do.
            var modeName = PlayerContext.DuelManager.Duel.State.DuelPreferences.GameMode;
            _modeName.text = Localization.GetText(ModeNamingUtils.GetModeLocalizationKey(modeName));
        }

        private void OnAccordeonButtonToggled(PlayerList.FillingStrategy fillingStrategy)
        {
            // The list is created lazily. Toggling the strategy that is already active refreshes
            // the list instead of resetting it.
            if (_playerList == null)
            {
                _playerList = new PlayerList(_friendList, _emptyLabel, _retryPanel, _loadingState, PlayerList.ListType.Duel);
            }

            if (_playerList.Strategy == fillingStrategy)
            {
                OnRefreshButtonClick();
            }
            else
            {
                _playerList.Strategy = fillingStrategy;
            }
        }

        private void LeaveDuel()
        {
            PlayerContext.DuelManager.LeaveDuel();
            ShowGarage();
        }

        private void OnBecomeTeamLeader(bool needPopup = false)
        {
            _chatButton.gameObject.SetActive(true);
            _accordeon.gameObject.SetActive(true);
            _gotoBattleButton.OnSateChanged(true, PlayerContext.DuelManager.CanSetReadyFlag);
            SetChangeLeaderButtonState();

            // A new list is made when there is none or its strategy is None. The default is
            // Friends, falling back to ClanMembers when the player has no friends but the clan has
            // other members, and otherwise History. The accordion button index is the strategy
            // value.
            if (_playerList == null || _playerList.Strategy == PlayerList.FillingStrategy.None)
            {
                _playerList = new PlayerList(_friendList, _emptyLabel, _retryPanel, _loadingState, PlayerList.ListType.Duel);
                
                PlayerList.FillingStrategy strategy = PlayerList.FillingStrategy.Friends;
                if (!MenuContext.FriendsManager.HasFriends())
                {
                    if (MenuContext.ClanController.HasMembersExceptMe())
                        strategy = PlayerList.FillingStrategy.ClanMembers;
                    else
                        strategy = PlayerList.FillingStrategy.History;
                }
                _accordeon.ForceToggleButton((int)strategy, true);
            }

            if(needPopup)
                UniversalPopup.CreateSimple(Localization.GetText(YouAreLeaderTag), null);
        }

        private void OnBecomeMember(bool needPopup = false)
        {
            _accordeon.gameObject.SetActive(false);
            _gotoBattleButton.OnSateChanged(false);
            SetChangeLeaderButtonState();
            // Chat is opened before its button is hidden, since members lose the button itself.
            _chatButton.OpenChat();
            _chatButton.gameObject.SetActive(false);

            if (needPopup)
                UniversalPopup.CreateSimple(Localization.GetText(YouAreNotLeaderTag), null);
        }

        private void SetChangeLeaderButtonState()
        {
            // The change-leader control is visible only while leadership must be handed over
            // before leaving.
            _changeLeader.SetActive(PlayerContext.DuelManager.NeedChangeLeaderBeforeLeaving);
        }

        private void CreateDuelIsOver()
        {
            DuelErrorPopup.CreateDuelIsOver(ShowGarage);
        }

        private void ShowGarage()
        {
            MenuContext.CoreGameUI.UIRoot.ScreensManager.ShowScreen(ScreensManager.Screens.Garage);
        }
    }
}
