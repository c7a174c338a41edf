/*
 * Builds the post-combat score tables for a snapshot from the last match held in
 * ApplicationContext.MatchStorage. On a SnapshotSettingsChanged message it keeps the match info
 * and loaded profiles, refreshes the header, then fills either the free-for-all list or the
 * two-team lists. Both paths turn each score line into a TeammateInfo with profile, name and first
 * money reward. Each then creates a BattleScoreTeammateView row from a resource prefab. The team
 * path also numbers squads and toggles the kill, capture-score, beacon and reward columns by match
 * and matchmaking type.
 */
using System;
using System.Collections.Generic;

using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Battle;
using BattleMechs.Client.Api.V1.Clans;

using Game.Core;
using Game.Logger;
using Game.Mail;
using Game.Match;

using MVCS.View.PostCombat;

using Solvovel.App.Utils.Extensions;

using UnityEngine;
using UnityEngine.UI;

namespace Game.Snapshot {
    public class PostCombatSnapshotScoreView : MonoBehaviour, IMailSubscriber<SnapshotSettingsChanged> {

        [SerializeField]
        private PostCombatHeaderWidget _header;

	    [SerializeField]
		private GameObject _friendlyKillsColumn;
	    [SerializeField]
		private GameObject _enemyKillsColumn;

	    [SerializeField]
		private GameObject _friendlyCaptureScoreColumn;
	    [SerializeField]
		private GameObject _enemyCaptureScoreColumn;

		[SerializeField]
		private GameObject _friendlyTeamBeaconsColumn;
		[SerializeField]
		private GameObject _enemyTeamBeaconsColumn;

        [Header("Common table")]

	    [SerializeField]
        private GameObject _commonContentContainer;
        [SerializeField]
        private Transform _lftList;
        [SerializeField]
        private Transform _rhtList;

	    [SerializeField]
		private GameObject _lftGoldRewardColumn;

		[SerializeField]
		private Text _duelTitle;

        [Header("FFA table")]

        [SerializeField]
        private GameObject _FFAContentContainer;
        [SerializeField]
        private Transform _playerList;

        [SerializeField]
        private GameObject _FFAEnemyNumberCell;


        /// <summary>
        /// Set on each message, and every list-building method reads it, so OnApplySnapshotSettings
        /// must run before them.
        /// </summary>
        private IMatchInfo _matchInfo;
        /// <summary>
        /// Profiles keyed by player id; a player missing from it gets the default value in
        /// TeammateInfo.PlayerProfile.
        /// </summary>
        private Dictionary<string, PlayerProfile> _loadedProfiles;

        private const string ListElementPrefabPathCommon = "UI/Snapshot/PostCombatSnapshotTeammateView";
        private const string ListElementPrefabPathFFA = "UI/Snapshot/PostCombatSnapshotFFAView";

        #region Unity

        private void Awake()
        {
            MailMessenger.Subscribe(this);
        }

        private void OnDestroy()
        {
            MailMessenger.Unsubscribe(this);
        }

        #endregion

        /// <summary>
        /// Activates only the container for the chosen layout; the other container keeps whatever
        /// state it already has. Virtual so a subclass can change how settings are applied.
        /// </summary>
        protected virtual void OnApplySnapshotSettings(PostCombatSnapshotSettings settings) {
            _matchInfo = ApplicationContext.MatchStorage.LastMatchInfo;
            _loadedProfiles = settings.LoadedProfiles;

            // Common Data
            _header.UpdateHeaders();

            if (_matchInfo.MatchType == MatchType.FreeForAll) {
                _FFAContentContainer.SetActive(true);
                SetUpListFFA();
            }
            else {
                _commonContentContainer.SetActive(true);
                SetUpListCommon();
            }
        }

        private void SetUpListCommon() {

            if (_matchInfo.MatchType == MatchType.TDM) {
                _header.UpdateTDMScores();
			}

			// Duel matches show the duel title and hide the gold reward column on the left,
			// own-team list.
			Boolean isDuel = (_matchInfo.MmType == MatchMakingType.Duel);

			_duelTitle.gameObject.SetActive(isDuel);
			_lftGoldRewardColumn.SetActive(!isDuel);

            Boolean hasPlayerFestivalTokens = false;
            List<BattleScoreTeammateView> listItems = new List<BattleScoreTeammateView>();
            // Maps squad ids to display numbers across both teams, so numbering continues from one
            // team to the next.
            Dictionary<string, int> squadNumbers = new Dictionary<string, int>();

            foreach (string teamId in MatchUIUtils.GetTeamMemberScoreLines(_matchInfo).Keys) {
                List<ScoreLineMessage> players = MatchUIUtils.GetTeamMemberScoreLines(_matchInfo)[teamId];
                players.Sort(MatchUIUtils.BattleResultSortRules);
                bool isMyTeam = (teamId == _matchInfo.playerTeamId);

                // The player's own team goes to the left list and every other team to the right.
                Transform parent = isMyTeam ? _lftList : _rhtList;
                for (int i = 0; i < players.Count; i++) {
                    TeammateInfo item = new TeammateInfo();

                    ScoreLineMessage memberScores = players[i];
                    item.ScoreLine = memberScores;
                    _loadedProfiles.TryGetValue(memberScores.playerId, out item.PlayerProfile);
                    _matchInfo.actorsNames.TryGetValue(memberScores.playerId, out item.PlayerName);

                    // Players without a squad id keep 0. Each new squad id gets the next number in
                    // order of first appearance, and squads outside the player's team are negated.
                    // If the player's team is read first with squad A, and an enemy team then
                    // shows squad B, they get 1 and -2.
                    int squadNumber = 0;
                    if (!string.IsNullOrEmpty(memberScores.SquadId)) {
                        if (squadNumbers.ContainsKey(memberScores.SquadId)) {
                            squadNumber = squadNumbers[memberScores.SquadId];
                        }
                        else {
                            squadNumber = squadNumbers.Count + 1;
                            squadNumbers.Add(memberScores.SquadId, squadNumber);
                        }

                        if (!teamId.Equals(_matchInfo.playerTeamId)) {
                            squadNumber *= -1;
                        }
                    }

                    item.SquadNumber = squadNumber;


                    CurrencyCount reward = GetHappeningReward(memberScores);
					// Becomes true once any player on the player's own team has a non-void reward;
					// rewards on other teams do not count.
					hasPlayerFestivalTokens |= (isMyTeam && !reward.IsVoid);
                    item.FestivalReward = reward;


                    BattleScoreTeammateView scoreItem = CreateListItem(parent, i, item, isMyTeam);
                    listItems.Add(scoreItem);
                }
            }

            // The festival state is applied to all rows together, and only when an own-team reward
            // exists and the match is not a duel.
            Boolean hasFefiendHappening = hasPlayerFestivalTokens && !isDuel;
            listItems.ForEach(x => { x.SetHappeningState(hasFefiendHappening, false); });

            // Kill columns are hidden in KingOfTheHill, capture-score columns appear only there,
            // and beacon columns are hidden in TDM. CreateListItem applies the same rules to each
            // row.
            Boolean teamKillsEnabled = _matchInfo.MatchType != MatchType.KingOfTheHill;
            _friendlyKillsColumn.TrySetActive(teamKillsEnabled);
            _enemyKillsColumn.TrySetActive(teamKillsEnabled);

            Boolean captureScoreEnabled = _matchInfo.MatchType == MatchType.KingOfTheHill;
            _friendlyCaptureScoreColumn.TrySetActive(captureScoreEnabled);
            _enemyCaptureScoreColumn.TrySetActive(captureScoreEnabled);
		  
		    Boolean teamBeaconsEnabled = _matchInfo.MatchType != MatchType.TDM;
			_friendlyTeamBeaconsColumn.SetActive(teamBeaconsEnabled);
			_enemyTeamBeaconsColumn.SetActive(teamBeaconsEnabled);

        }

        private void SetUpListFFA() {
            _FFAEnemyNumberCell.TrySetActive(MatchUIUtils.FFAShowEnemyNumbers());

            List<ScoreLineMessage> allScoreLines = new List<ScoreLineMessage>();
            // With no scores in the match result, the list stays empty, no rows are created and
            // the player place below becomes 0.
            if (_matchInfo.matchResult.scores != null) {
                foreach (string teamId in MatchUIUtils.GetTeamMemberScoreLines(_matchInfo).Keys) {
                    allScoreLines.AddRange(MatchUIUtils.GetTeamMemberScoreLines(_matchInfo)[teamId]);
                }
            }
            
            allScoreLines.Sort(MatchUIUtils.BattleResultSortRules);

            int MAX_VISIBLE = 6;
            // FindIndex gives -1 when the player is absent, so this is a 1-based place or 0.
            int PLAYER_PLACE = allScoreLines.FindIndex(x => string.Equals(x.playerId, Player.id)) + 1;
            // Skips top rows when the player is below sixth place, so the player's row is the
            // sixth one shown. At place 9, the loop starts at index 3 (fourth place) and the
            // player is at index 8. All rows after the player are still created.
            int startPlaceTo = PLAYER_PLACE > MAX_VISIBLE ? PLAYER_PLACE - MAX_VISIBLE : 0;

            for (int i = startPlaceTo; i <= allScoreLines.Count - 1; i++) {
                TeammateInfo item = new TeammateInfo();

                ScoreLineMessage scoreLine = allScoreLines[i];
                item.ScoreLine = scoreLine;
                _loadedProfiles.TryGetValue(scoreLine.playerId, out item.PlayerProfile);
                _matchInfo.actorsNames.TryGetValue(scoreLine.playerId, out item.PlayerName);

                CurrencyCount reward = GetHappeningReward(scoreLine);
                item.FestivalReward = reward;

                // Passes i, the index in the full sorted list, rather than the position among the
                // created rows.
                CreateFFAListItem(_playerList, i, item);

            }
        }

        /// <summary>
        /// Uses only the first money entry of the score line, cast to CurrencyCount. With no
        /// entries the result is CurrencyCount.Void, which callers test through IsVoid.
        /// </summary>
        private CurrencyCount GetHappeningReward(ScoreLineMessage score) {
            CurrencyCount reward = CurrencyCount.Void;
            Int32 rewardCount = score.money.Count;
            if (rewardCount > 0) {
                reward = (CurrencyCount) score.money[0];
            }
            return reward;
        }

        /// <summary>
        /// Creates one team row under parent and sets its flags before Setup. The reward is shown
        /// only on the player's team outside duels.
        /// </summary>
        private BattleScoreTeammateView CreateListItem(Transform parent, Int32 index, TeammateInfo teammateInfo, Boolean myTeam) {
            Transform cellTransform = UIUtils.InstantinateElement(ListElementPrefabPathCommon).transform;
            cellTransform.SetParent(parent, false);
            BattleScoreTeammateView element = cellTransform.GetComponent<BattleScoreTeammateView>();

            element.Index = index;
            element.BattleType = _matchInfo.MmType;
            element.MyTeam = myTeam;

            element.ShowKills = _matchInfo.MatchType != MatchType.KingOfTheHill;
            element.ShowBeacons = _matchInfo.MatchType != MatchType.TDM;
            element.ShowCaptureScore = (_matchInfo.MatchType == MatchType.KingOfTheHill);
            element.ShowReward = (myTeam && _matchInfo.MmType != MatchMakingType.Duel);
            element.Setup(teammateInfo);
            return element;
        }

        /// <summary>
        /// FFA rows always show kills, crown and reward, unlike team rows, whose flags depend on
        /// the match type.
        /// </summary>
        private void CreateFFAListItem(Transform parent, Int32 index, TeammateInfo teammateInfo) {
            Transform cellTransform = UIUtils.InstantinateElement(ListElementPrefabPathFFA).transform;
            cellTransform.SetParent(parent, false);
            BattleScoreTeammateView element = cellTransform.GetComponent<BattleScoreTeammateView>();

            element.Index = index;
            element.BattleType = _matchInfo.MmType;
            element.ShowKills = true;
            element.ShowCrown = true;
            element.ShowReward = true;
            element.Setup(teammateInfo);
        }

        public void MailReceived(SnapshotSettingsChanged message) {
            OnApplySnapshotSettings(message.Settings as PostCombatSnapshotSettings);
        }
    }
}
