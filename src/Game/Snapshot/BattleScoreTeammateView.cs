/*
 * Fills one row of the post-battle score table from a TeammateInfo, setting the name, kills,
 * capture score, beacons, damage, rewards, squad badge and free-for-all cells. The caller sets
 * MyTeam, the Show* flags, BattleType and Index first, because Setup reads them once while
 * redrawing every field. Changing a flag later has no effect until Setup is called again. Each
 * Update method reads the shared _teammateInfo, so Setup must come before any redraw.
 * SetHappeningState can change the festival panel's visibility after Setup.
 */
using System;

using Solvovel.App.Utils.Extensions;

using BattleMechs.Client.Api.V1.Clans;

using Game.Core;
using UnityEngine;
using UnityEngine.UI;
using Game.UI;
using Game.Logger;
using Game.Match;
using MVCS.View.PostCombat;

using Solvovel.App.Components.Links.Common;
using Application = UnityEngine.Application;

namespace Game.Snapshot
{
    public class BattleScoreTeammateView : MonoBehaviour
    {
        [SerializeField] private Text _playerNameText;
        [SerializeField] private Text _fragCountText;
        [SerializeField] private Text _captureScoreText;
        [SerializeField] private GameObject _killsPanel;
        [SerializeField] private GameObject _captureScorePanel;
        [SerializeField] private GameObject _capturedPointContainer;
        [SerializeField] private Text _capturedPointCountText;
        [SerializeField] private Text _damageText;
        [SerializeField] private Text _rewardText;
        [SerializeField] private Image _rewardCurrencyIcon;
        [SerializeField] private Image _highlighting;
        [SerializeField] private CanvasGroup _background;
        [SerializeField] private GameObject _rewardPanel;

        [SerializeField] private GameObject _festivalRewardPanel;
        [SerializeField] private Text _festivalRewardText;
        [SerializeField] private Image _festivalRewardIcon;

        [SerializeField] private Image _squadMemberIcon;
        [SerializeField] private Text _squadNumber;

        [SerializeField] private Color _playerLineTextColor;
        [SerializeField] private Color _friendlyTeamTextColor;
        [SerializeField] private Color _enemyTeamTextColor;
        [SerializeField] private Color _festivalCurrencyTextColor;
        
        [SerializeField] private PostCombatFreeForAllCrown _crown;
        [SerializeField] private Text _enemyNumber;
        [SerializeField] private GameObject _enemyCell;

        /// <summary>
        /// Row position in the table: it sets the background stripe and, in UpdateFFAInfo, the
        /// crown place.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set
            {
                _index = value;
                // Alternating alpha gives striped rows, for example Index 2 gives 0.5 and Index 3
                // gives 0.3.
                _background.alpha = _index % 2 == 0 ? 0.5f : 0.3f;
            }
        }

        public bool MyTeam { get; set; }
        public bool ShowKills { get; set; }
        public bool ShowBeacons { get; set; }
        public bool ShowCaptureScore { get; set; }
        public bool ShowCrown { get; set; }
        public bool ShowReward { get; set; }

        public MatchMakingType BattleType { get; set; }
        
        private int _index;
        /// <summary>
        /// Last info given to Setup; every Update method reads it, so a null info throws on the
        /// first access.
        /// </summary>
        private TeammateInfo _teammateInfo;

        /// <summary>
        /// Placeholder shown in place of a zero reward.
        /// </summary>
        private const string NoRewardText = "--";
        
        /// <summary>
        /// Set the display flags before calling this, since every field is drawn from them right
        /// away.
        /// </summary>
        public void Setup(TeammateInfo info)
        {
            _teammateInfo = info;
            OnTeammateInfoChanged();
        }

        private void OnTeammateInfoChanged()
        {
            UpdatePlayerName();
            UpdateFragCount();
            UpdateCaptureScore();
            UpdateCapturedPointCount();
            UpdateDamage();
            UpdateReward();
            UpdateFestivalReward();
            UpdateFFAInfo();
        }

        private void UpdatePlayerName()
        {
            PlayerProfile profile = _teammateInfo.PlayerProfile;

            // Color by team intent
            Color defaultPlayerColor = MyTeam ? _friendlyTeamTextColor : _enemyTeamTextColor;
            // Highlight own user
            string playerId = _teammateInfo.ScoreLine.playerId;
            // The local player's row uses the player-line colour whatever the team; other rows use
            // the friendly or enemy colour by MyTeam.
            Color color = Player.id.Equals(playerId) ? _playerLineTextColor : defaultPlayerColor;

            // fill player info
            string playerName = string.Empty;

            if (profile != null)
            {
                // A clan tag is put before the name, so clan abbreviation "ABC" and name "Rex"
                // give "[ABC] Rex".
                playerName = profile.Clan != null
                    ? string.Format("[{0}] {1}", profile.Clan.Details.Abbreviation, profile.Player.Name)
                    : profile.Player.Name;
            }
            else // when profile is not loaded yet fetch player from client storage
            {
                // Fallback to the names stored with the last match; if the id is not there, the
                // name stays empty.
                IMatchInfo info = ApplicationContext.MatchStorage.LastMatchInfo;
                if (info.actorsNames.ContainsKey(playerId))
                {
                    playerName = info.actorsNames[playerId];
                }
            }

            UIUtils.SetValueToText(_playerNameText, playerName);
            _playerNameText.color = color;

            // The highlight shows only on the local player's row.
            _highlighting.gameObject.SetActive(Player.id.Equals(playerId));

            // update squad member icon
            if (_teammateInfo.SquadNumber == 0)
            {
                // A squad number of zero means no squad, so the icon's parent object is hidden.
                _squadMemberIcon.May(x =>
                {
                    x.transform.parent.gameObject.SetActive(false);
                });
            }
            else
            {
                _squadMemberIcon.transform.parent.gameObject.SetActive(true);

                // The sign picks the side: positive uses the friendly colour, negative the enemy
                // colour, and the text shows the absolute value, so -2 shows "2" in the enemy
                // colour.
                if (_teammateInfo.SquadNumber > 0)
                {
                    _squadMemberIcon.color = _friendlyTeamTextColor;
                    _squadNumber.text = _teammateInfo.SquadNumber.ToString();
                }

                if (_teammateInfo.SquadNumber < 0)
                {
                    _squadMemberIcon.color = _enemyTeamTextColor;
                    _squadNumber.text = Mathf.Abs(_teammateInfo.SquadNumber).ToString();
                }
            }
        }

        private void UpdateFragCount()
        {
            // When hidden, the text is not rewritten and keeps its earlier value.
            _killsPanel.TrySetActive(ShowKills);
            if (ShowKills)
                UIUtils.SetValueToText(_fragCountText, UIUtils.GetFormatedStringForBigValues(_teammateInfo.ScoreLine.kills));
        }

        private void UpdateCaptureScore()
        {
            _captureScorePanel.May(x => x.TrySetActive(ShowCaptureScore));
            if (ShowCaptureScore)
                UIUtils.SetValueToText(_captureScoreText, UIUtils.GetFormatedStringForBigValues(_teammateInfo.ScoreLine.CaptureScores));
        }

        private void UpdateCapturedPointCount()
        {
            // The beacon cells are optional; when the container is unassigned, the count text is
            // left untouched as well.
            if (_capturedPointContainer == null)
                return;
            _capturedPointContainer.SetActive(ShowBeacons);
            _capturedPointCountText.gameObject.SetActive(ShowBeacons);
            if (ShowBeacons)
                UIUtils.SetValueToText(_capturedPointCountText, UIUtils.GetFormatedStringForBigValues(_teammateInfo.ScoreLine.capturedPoints));
        }

        private void UpdateDamage()
        {
            // Damage is always drawn; no flag controls it.
            UIUtils.SetValueToText(_damageText, UIUtils.GetFormatedStringForBigValues(_teammateInfo.ScoreLine.damage));
        }

        private void UpdateReward()
        {
            _rewardPanel.SetActive(ShowReward);
            if (!ShowReward)
                return;
            // Zero hard currency shows "--" in grey and hides the currency icon; any other amount
            // is formatted and uses the player-line colour.
            bool noReward = _teammateInfo.ScoreLine.hard == 0;
            UIUtils.SetValueToText(_rewardText, noReward ? NoRewardText
                : UIUtils.GetFormatedStringForBigValues(_teammateInfo.ScoreLine.hard));
            _rewardText.color = noReward ? Color.grey : _playerLineTextColor;
            _rewardCurrencyIcon.gameObject.SetActive(!noReward);
        }

        private void UpdateFestivalReward()
        {
            var count = _teammateInfo.FestivalReward;
            // The festival panel shows when a reward exists and the match is not a duel.
            bool isVisibleFestivalReward = !count.IsVoid && BattleType != MatchMakingType.Duel;
            _festivalRewardPanel.TrySetActive(isVisibleFestivalReward);

            // A visible reward of zero falls to the placeholder branch, the same as a hidden
            // panel.
            if (isVisibleFestivalReward && count.Count != 0)
            {
                UIUtils.SetValueToText(_festivalRewardText, UIUtils.GetFormatedStringForBigValues(count.Count));
                _festivalRewardIcon.gameObject.SetActive(true);
                _festivalRewardText.color = _festivalCurrencyTextColor;
                // The icon is chosen by the currency type's name.
                ChangeIconById.Change(count.CurrencyType.ToString(), _festivalRewardIcon.gameObject);
            }
            else
            {
                UIUtils.SetValueToText(_festivalRewardText, NoRewardText);
                _festivalRewardText.color = Color.grey;
                _festivalRewardIcon.gameObject.SetActive(false);
            }
        }

        private void UpdateFFAInfo()
        {
            _enemyNumber.TrySetText(MatchUIUtils.FFAEnemyNumber(_teammateInfo.ScoreLine.playerId));
            // The enemy number cell follows MatchUIUtils alone, not the Show* flags.
            _enemyCell.TrySetActive(MatchUIUtils.FFAShowEnemyNumbers());

            if (!ShowCrown || _crown == null)
            {
                return;
            }
            // Place is Index + 1, so the first row (Index 0) gets place 1, and the kill count goes
            // with it.
            _crown.SetPlace(Index + 1, _teammateInfo.ScoreLine.kills);
        }

        /// <summary>
        /// Friendly rows follow the friend flag and enemy rows follow the enemy flag. This replaces
        /// the visibility that UpdateFestivalReward set, and a later Setup sets it back.
        /// </summary>
        public void SetHappeningState(bool hasFriendHappeningValues, bool hasEnemyHappeningValues)
        {
            bool rewardPanelEnabled = (MyTeam && hasFriendHappeningValues) || (!MyTeam && hasEnemyHappeningValues);

            _festivalRewardPanel.SetActive(rewardPanelEnabled);
        }
    }
}
