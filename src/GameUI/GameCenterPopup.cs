/*
 * Shows another player's level, name, battle tag and last online time, fetched by player ID when
 * the popup is created. Fill starts the profile request, and the success or error callback hides
 * the waiting indicator and shows either the data or an error message. The request holder is
 * released in both callbacks and again on destroy.
 */
using BattleMechs.Client.Api.V1.Clans;
using BattleMechs.Client.Message;
using Game.Core;
using Game.Localization;
using Solvovel.App.Utils;
using UnityEngine;
using UnityEngine.UI;
using Scripts.Utils;

namespace GameUI
{
    public class GameCenterPopup : Window
    {
        [SerializeField]
        private Text _level;

        [SerializeField]
        private Text _name;

        [SerializeField]
        private GameObject _waitForServerResponse;

        [SerializeField]
        private GameObject _battleTagPanel;

        [SerializeField]
        private Text _battleTag;

        [SerializeField]
        private Text _lastActivityInfo;

        private string _playerID;

        private PlayerProfile _playerProfile;

        private Holder _holder;

        private const string Path = "UI/Popups/GameCenterPopup";

        /// <summary>
        /// The callbacks are stored before Fill starts the request.
        /// </summary>
        public static GameCenterPopup Create(System.Action onCancelClick, System.Action onOkClick, string playerID)
        {
            GameCenterPopup componenet = UIUtils.InstantinateElement(Path).GetComponent<GameCenterPopup>();
            componenet._onCancelClicked = onCancelClick;
            componenet._onOKClicked = onOkClick;
            componenet.Fill(playerID);
            return componenet;
        }

        public void CopyBattleTag()
        {
            // Does nothing until a profile has loaded.
            if (_playerProfile == null)
            {
                return;
            }

            UIUtils.CopyIDToClipboard(_playerProfile.Player.Tag);
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // Covers the popup being destroyed before the request finished.
            _holder.SafeRelease();
        }

        private void Fill(string playerID)
        {
            _playerID = playerID;
            // The holder is passed by ref so the popup keeps the request handle it can release.
            ApplicationContext.ProfileManager.GetPlayerProfile(
                _playerID,
                OnGetPlayerSuccess,
                OnGetPlayerError,
                ref _holder,
                true);
        }
        
        private void OnGetPlayerSuccess(Holder holder,  System.Collections.Generic.Dictionary<string, PlayerProfile> profiles)
        {
            holder.SafeRelease();

            // A response missing the requested ID is treated like a failed request.
            if (!profiles.ContainsKey(_playerID))
            {
                ShowError();
                return;
            }
            
            _playerProfile = profiles[_playerID];

            var player = _playerProfile.Player;

            _level.text = player.Level.ToString();

            _waitForServerResponse.SetActive(false);

            _name.text = player.Name;

            _battleTagPanel.SetActive(true);
            _battleTag.text = player.Tag;

            var utcOnlineTime = player.LastOnlineTime;
            // The last online time is converted with ToLocalTime before formatting.
            var localOnlineTime = utcOnlineTime.ToLocalTime();
            _lastActivityInfo.text = UIUtils.GetFormattedDateTime(localOnlineTime);
        }

        private void OnGetPlayerError(Holder holder, GetPlayerProfilesFailReason reason)
        {
            holder.SafeRelease();

            ShowError();
        }

        private void ShowError()
        {
            _waitForServerResponse.SetActive(false);
            // The error text goes into the name field.
            _name.text = Localization.GetFormattedText("profile/error_loading", false);
        }
    }
}
