/*
 * Builds both team lists of the post-combat screen from the last match result. FillValues clears
 * the friendly and enemy panels, groups score lines by team, sorts each team, and adds one member
 * row per score line. The panel and text colour depend on whether the team is the local player's.
 * One dictionary numbers squads across both teams in the order they are met, and enemy squad
 * numbers are made negative. Only after every row is filled are the team-wide happening flags
 * passed to each row.
 */
using System.Collections.Generic;
using BattleMechs.Client.Message.Battle;
using Game.Localization;
using Game.Logger;
using Game.Logs;
using GameUI;
using UnityEngine;

namespace MVCS.View.PostCombat
{
    public class PostCombatTeamTabWidget : PostCombatTeamTabWidgetBase
    {
        public override void FillValues()
        {
            bool hasEnemyHappeningValues = false;
            bool hasFriendHappeningValues = false;
            
            // The list is rebuilt on each call, so rows from a previous fill are not kept.
            TeamMemberLines = new List<PostCombatTeamMemberElement>();
            SubLogger logger = LoggersRepository.Get(GetType());

            IMatchInfo lastMath = Game.Core.ApplicationContext.MatchStorage.LastMatchInfo;
            // Without a match or a result, the screen is marked as not a squad match and the
            // panels are left as they were.
            if (lastMath == null || lastMath.matchResult == null)
            {
                _context.View.IsSquadMatch = false;
                return;
            }

            _context.View.FriendlyTeamInfoPanel.Clear();
            _context.View.EnemyTeamInfoPanel.Clear();

            string playerTeamId = MatchUIUtils.GetTeamPlayerId(lastMath);
            Dictionary<string, List<ScoreLineMessage>> teamMemberScoreLines = MatchUIUtils.GetTeamMemberScoreLines(lastMath);
            // Maps squad id to squad number. It is shared by both teams, so numbering continues
            // across them instead of restarting per team.
            var squadList = new Dictionary<string, int>();
            foreach (var key in teamMemberScoreLines.Keys)
            {
                var team = teamMemberScoreLines[key];
                team.Sort(MatchUIUtils.BattleResultSortRules);

                bool isAlly = key.Equals(playerTeamId);
                BaseInfoPanel infoPanel = isAlly ? _context.View.FriendlyTeamInfoPanel : _context.View.EnemyTeamInfoPanel;
                Color teamColor = isAlly ? _context.View.FriendlyTeamTextColor : _context.View.EnemyTeamTextColor;

                for (int j = 0; j < team.Count; j++)
                {
                    var score = team[j];
                    string playerName = string.Empty;
                    // A missing name stays empty, so the row waits for a profile unless the
                    // profiles service already has one.
                    if (lastMath.actorsNames.ContainsKey(score.playerId))
                    {
                        playerName = lastMath.actorsNames[score.playerId];
                    }
                    
                    var element = infoPanel.AddElement() as PostCombatTeamMemberElement;
                    // Rows of another element type are skipped. They get no squad number and are
                    // not added to TeamMemberLines.
                    if (element == null)
                        continue;
                    var squadNumber = GetSquadNumber(score, squadList, playerTeamId, key);
                    
                    CurrencyCount happeningReward = CurrencyCount.Void;
                    
                    int happeningRewardCount = score.money.Count;
                    // Only the first money entry counts as the happening reward; with no entries
                    // the reward stays Void.
                    if (happeningRewardCount > 0)
                    {
                        happeningReward = (CurrencyCount) score.money[0];
                    }
                    
                    // The flags are OR-ed over all rows, so a single ally with a reward turns the
                    // friendly flag on.
                    hasFriendHappeningValues |= (key == playerTeamId && !happeningReward.IsVoid);
                    hasEnemyHappeningValues |= (key != playerTeamId && !happeningReward.IsVoid);

                    
                    element.IsAlly = key == playerTeamId;
                    // Odd indices (j % 2 == 1) get the shaded back. Both reward flags are always
                    // passed as true here.
                    element.SetValues(score.playerId, score.store, playerName,
                        Player.id.Equals(score.playerId) ? _context.View.PlayerLineTextColor : teamColor,
                        UIUtils.GetFormatedStringForBigValues(score.damage),
                        UIUtils.GetFormatedStringForBigValues(score.kills),
                        UIUtils.GetFormatedStringForBigValues(score.capturedPoints),
                        UIUtils.GetFormatedStringForBigValues(score.CaptureScores),
                        score.hard, happeningReward, j % 2 == 1, Player.id.Equals(score.playerId),
                        _context.PlayerProfilesSubService.GetPlayerInfo(score.playerId), squadNumber, true, true);

                    TeamMemberLines.Add(element);
                }
            }

            // Runs after the loop because the flags are known only once every row has been seen.
            TeamMemberLines.ForEach(x => x.SetHappeningState(hasFriendHappeningValues, hasEnemyHappeningValues));
        }
        
        /// <summary>
        /// Returns 0 for a score line without a squad, and marks the screen as a squad match when
        /// the local player's line has one. For example, an ally squad "A" met first gets 1. An
        /// enemy squad "B" met next gets Count + 1 = 2, negated to -2, and any later "B" member
        /// looks up 2 and also gets -2.
        /// </summary>
        private int GetSquadNumber(ScoreLineMessage score, Dictionary<string, int> squadList, string playerTeamId, string teamId)
        {
            var result = 0;
            if (!string.IsNullOrEmpty(score.SquadId))
            {
                if (Player.id.Equals(score.playerId))
                    _context.View.IsSquadMatch = true;
                
                if (squadList.ContainsKey(score.SquadId))
                {
                    result = squadList[score.SquadId];
                }
                else
                {
                    result = squadList.Count + 1;
                    squadList.Add(score.SquadId, result);
                }

                if (!teamId.Equals(playerTeamId))
                    result *= -1;
            }

            return result;
        }
    }
}
