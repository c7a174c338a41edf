/*
 * Fills one row of the post-combat team table from one player's match score. SetValues writes the
 * name, stats, rewards and squad badge, and uses the last match's type to choose which stat panels
 * are visible. When neither a profile nor a name is given, the row shows a waiting state until
 * PlayerClanInfoGot delivers a profile for the same id. The profile, whether passed in or
 * delivered later, is wrapped so ShowClanMemberInfoDialog can open the clan popup.
 * SetHappeningState is meant to run after SetValues and overrides the happening panel visibility
 * that UpdateHappeningReward chose.
 */
using System;
using BattleMechs.Client.Api.V1.Clans;
using Game.Localization;
using GameUI;
using JetBrains.Annotations;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace MVCS.View.PostCombat
{
    public class PostCombatTeamMemberElement : BaseInfoPanelElement
    {
        #region Common info fields

        [Header("Common info fields")]
        [SerializeField] private Text _nameText;
        /// <summary>
        /// Shown only on the local player's own row, driven by the isPlayer argument.
        /// </summary>
        [SerializeField] private Image _myBack;
        /// <summary>
        /// Its alpha is raised to 1 only in PlayerClanInfoGot, once a late profile arrives and the
        /// player's level reaches the post-match details threshold.
        /// </summary>
        [SerializeField] private CanvasGroup _clanInfoIcon;
        /// <summary>
        /// ShowBack sets its alpha, giving alternating rows different shading.
        /// </summary>
        [SerializeField] private CanvasGroup _backImage;

        /// <summary>
        /// Both the waiting panel and the loading sign are switched on when no name source is
        /// available, and off again by PlayerClanInfoGot.
        /// </summary>
        [SerializeField] private GameObject _waitingPanel;
        [SerializeField] private GameObject _loadingSign;

        #endregion

        #region Kill & damage fields

        [Header("Kill & damage fields")]
        [SerializeField] private Text _killsText;
        [SerializeField] private GameObject _killsPanel;
        [SerializeField] private Text _damageText;

        #endregion

        #region Capture info fields

        [Header("Capture info fields")]
        [SerializeField] private Text _captureScoreText;
        [SerializeField] private Text _capturedPointsText;
        [SerializeField] private GameObject _captureScorePanel;
        [SerializeField] private GameObject _capturedPointsPanel;

        #endregion

        #region Hard reward fields

        [Header("Hard reward fields")]
        [SerializeField] private Text _hcRewardText;
        [SerializeField] private GameObject _hcRewardIcon;
        [SerializeField] private GameObject _hardRewardPanel;

        #endregion

        #region Happening reward fields

        [Header("Happening reward fields")]
        [SerializeField] private Text _happeningRewardText;
        [SerializeField] private GameObject _happeningRewardIcon;
        [SerializeField] private GameObject _happeningRewardPanel;

        #endregion

        #region Squad info fields

        [Header("Squad info fields")]
        [SerializeField] private Image _squadMemberIcon;
        [SerializeField] private Text _squadNumber;
        [SerializeField] private Color _squadAllyColor;
        [SerializeField] private Color _squadEnemyColor;

        #endregion

        /// <summary>
        /// Set by the tab widget before SetValues and read only by SetHappeningState to pick the
        /// friendly or enemy flag.
        /// </summary>
        [HideInInspector]
        public bool IsAlly;

        private string _id;
        private string _store;
        private string _name;
        /// <summary>
        /// Stays null until a profile is known, and ShowClanMemberInfoDialog does nothing while it
        /// is null.
        /// </summary>
        private ClanPlayerProfileWrapper _playerProfileWrapper;

        private bool _isBot;

        /// <summary>
        /// A squadNumber of 0 means no squad, a positive value is an allied squad and a negative
        /// one an enemy squad. With needReward false, the hard reward panel is hidden instead of
        /// filled.
        /// </summary>
        public void SetValues(string id, string store, string name, Color nameColor, string damage, string kills, string capturedPoints,
            string captureScore, int hcReward, CurrencyCount happeningReward, bool showBack, bool isPlayer, PlayerProfile profile,
            int squadNumber = 0, bool needReward = true, bool needHappeningReward = false)
        {
            _id = id;
            _store = store;
            // Any id containing "_BOT" (ordinal match) marks the row as a bot, which blocks both
            // the late profile update and the clan dialog. id must not be null here.
            _isBot = id.IndexOf("_BOT", StringComparison.Ordinal) >= 0;

            // A profile takes priority over the plain name, because its name can carry the clan
            // abbreviation. If neither is given, _name keeps its previous value and the waiting
            // state is shown.
            if (profile != null)
            {
                _name = GetPlayerName(profile);
                _playerProfileWrapper = new ClanPlayerProfileWrapper(_store, profile);
            }
            else if (!string.IsNullOrEmpty(name))
            {
                _name = name;
            }
            else
            {
                //подождать
                _loadingSign.SetActive(true);
                _waitingPanel.SetActive(true);
            }

            _nameText.color = nameColor;
            _myBack.gameObject.SetActive(isPlayer);

            UIUtils.SetValueToText(_nameText, _name);
            UIUtils.SetValueToText(_damageText, damage);
            UIUtils.SetValueToText(_killsText, kills);
            UIUtils.SetValueToText(_capturedPointsText, capturedPoints);
            UIUtils.SetValueToText(_captureScoreText, captureScore);

            // King of the Hill shows capture score in place of kills. Captured points are hidden
            // only in TDM.
            var lastMatchInfo = Game.Core.ApplicationContext.MatchStorage.LastMatchInfo;
            _killsPanel.TrySetActive(lastMatchInfo.MatchType != Game.Match.MatchType.KingOfTheHill);
            _captureScorePanel.TrySetActive(lastMatchInfo.MatchType == Game.Match.MatchType.KingOfTheHill);
            _capturedPointsPanel.TrySetActive(Game.Core.ApplicationContext.MatchStorage.LastMatchInfo.MatchType != Game.Match.MatchType.TDM);

            if (needReward)
            {
                // A zero reward shows "--" in grey and hides the currency icon instead of printing
                // 0.
                if (hcReward != 0)
                {
                    UIUtils.SetValueToText(_hcRewardText, UIUtils.GetFormatedStringForBigValues(hcReward));
                }
                else
                {
                    UIUtils.SetValueToText(_hcRewardText, "--");
                    _hcRewardText.color = Color.grey;
                    _hcRewardIcon.SetActive(false);
                }
            }
            else
            {
                _hardRewardPanel.SetActive(false);
            }

            UpdateHappeningReward(happeningReward, needHappeningReward);

            ShowBack(showBack);

            // The badge shows the absolute value, and its colour comes from the sign. For example,
            // -2 shows "2" in the enemy colour, while 0 hides the badge's parent object.
            if (squadNumber == 0)
                _squadMemberIcon.May(icon => icon.transform.parent.gameObject.SetActive(false));
            else
            {
                _squadMemberIcon.transform.parent.gameObject.SetActive(true);
                _squadMemberIcon.color = squadNumber > 0 ? _squadAllyColor : _squadEnemyColor;
                _squadNumber.text = Mathf.Abs(squadNumber).ToString();
            }
        }

        private void UpdateHappeningReward(CurrencyCount reward, bool needGachaReward)
        {
            // The panel needs both a non-void reward and the caller's flag. A non-void reward with
            // Count 0 still shows the panel, filled with a grey "--" and no icon.
            bool showHappeningRewardPanel = !reward.IsVoid && needGachaReward;
            _happeningRewardPanel.SetActive(showHappeningRewardPanel);
            if (showHappeningRewardPanel && reward.Count != 0)
            {
                UIUtils.SetValueToText(_happeningRewardText, UIUtils.GetFormatedStringForBigValues(reward.Count));
                ChangeIconById.Change(reward.CurrencyType.ToString(), _happeningRewardIcon);
            }
            else
            {
                UIUtils.SetValueToText(_happeningRewardText, "--");
                _happeningRewardText.color = Color.grey;
                _happeningRewardIcon.SetActive(false);
            }
        }
        
        private void ShowBack(bool show)
        {
            if (_backImage != null)
            {
                // Shaded rows get 0.3 and plain rows 0.5. The null check lets prefabs without a
                // back image skip shading.
                _backImage.alpha = show ? 0.3f : 0.5f;
            }
        }

        public void ShowClanMemberInfoDialog()
        {
            // The popup opens only for non-bot rows that have a profile, and only when the local
            // player's level is at least the clan setting.
            if (!_isBot && _playerProfileWrapper != null && Player.level >= ClanController.ClanSettings.PostmatchDetailsAvailableFrom)
            {
                string playerId = _playerProfileWrapper.Player.Id;
                // When the player belongs to the local player's own clan, the clan's member record
                // replaces the match profile. The row's store is copied onto it so the popup still
                // knows the store.
                if (Game.Core.MenuContext.ClanController.IsClanMember 
                    && Game.Core.MenuContext.ClanController.MyClanInstance.IsPlayerClanMember(playerId))
                {
                    _playerProfileWrapper = Game.Core.MenuContext.ClanController.MyClanInstance.GetClanMemberById(playerId);
                    _playerProfileWrapper.Store = _store;
                }
                ClanPlayerBasePopup.Create(_playerProfileWrapper, "PostCombat");
            }
        }

        public void PlayerClanInfoGot(string id, PlayerProfile profile)
        {
            if (_isBot)
            {
                return;
            }
            // Callers can send every profile to every row; only the row whose id matches reacts.
            if (_id == id)
            {
                _loadingSign.SetActive(false);
                _waitingPanel.SetActive(false);
                _name = GetPlayerName(profile);

                UIUtils.SetValueToText(_nameText, _name);
                _playerProfileWrapper = new ClanPlayerProfileWrapper(_store, profile);

                if (Player.level >= ClanController.ClanSettings.PostmatchDetailsAvailableFrom)
                {
                    _clanInfoIcon.alpha = 1;
                }
            }
        }

        private string GetPlayerName(PlayerProfile profile)
        {
            // For a clan abbreviation "ABC" and the name "Pilot" this gives "[ABC] Pilot". A
            // player without a clan gets the bare name.
            return profile.Clan != null ? string.Format("[{0}] {1}", profile.Clan.Details.Abbreviation, profile.Player.Name) : profile.Player.Name;
        }
        
        public void SetHappeningState(bool hasFriendHappeningValues, bool hasEnemyHappeningValues)
        {
            // Each ally row shows the panel if any ally earned a happening reward, and each enemy
            // row does the same for enemies. A row with a void reward can therefore still show the
            // panel, with "--", so the column stays aligned.
            bool showHappeningPanel = (IsAlly && hasFriendHappeningValues) || (!IsAlly && hasEnemyHappeningValues);
            _happeningRewardPanel.SetActive(showHappeningPanel);
        }
    }
}
