/*
 * Builds the post-combat duel scoreboard from the last stored match. It splits player score lines
 * by team id, sorts each team and writes each member as a row into the friendly or enemy panel.
 * Each created row is recorded in TeamMemberLines. With no match info or match result, it leaves
 * the list empty and the panels untouched.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Message.Battle;
using GameUI;
using Game.Core;
using Solvovel.App.Utils.Extensions;
using UnityEngine;

namespace MVCS.View.PostCombat
{
    public class PostCombatDuelTeamTabWidget : PostCombatTeamTabWidgetBase
    {
        public override void FillValues()
        {
            // A fresh list on every call, so rows from an earlier fill are not kept.
            TeamMemberLines = new List<PostCombatTeamMemberElement>();
            var log = Game.Logs.LoggersRepository.Get(GetType());
            var matchInfo = ApplicationContext.MatchStorage.LastMatchInfo;
            bool infoIsNotNull = matchInfo != null && matchInfo.matchResult != null;
            if (!infoIsNotNull)
            {
                return;
            }
            
            // Both panels are cleared before refilling, so calling this again does not duplicate
            // rows.
            _context.View.FriendlyTeamInfoPanel.Clear();
            _context.View.EnemyTeamInfoPanel.Clear();
            string friendTeamId = matchInfo.playerTeamId;
            var teamsStats =  MatchUIUtils.GetTeamMemberScoreLines(matchInfo);
            var teamIds = teamsStats.Keys;
            foreach (var teamId in teamIds)
            {
                var teamMembers = teamsStats[teamId];
                // Sorts the team's list in place, inside the dictionary returned by
                // GetTeamMemberScoreLines.
                teamMembers.Sort(MatchUIUtils.BattleResultSortRules);
                // The static String.Equals also handles a null team id without throwing.
                bool isFriendlyTeam = String.Equals(teamId, friendTeamId);
                BaseInfoPanel panel = isFriendlyTeam ?_context.View.FriendlyTeamInfoPanel :  _context.View.EnemyTeamInfoPanel;
                Color textColor = isFriendlyTeam ? _context.View.FriendlyTeamTextColor :  _context.View.EnemyTeamTextColor;
                // The index drives the alternating row flag below: rows 1 and 3 get true, rows 0
                // and 2 get false.
                for (var i = 0; i < teamMembers.Count; i++)
                {
                    var teamMember = teamMembers[i];
                    string playerName = string.Empty;
                    // A player missing from actorsNames gets an empty name instead of a lookup
                    // failure.
                    if (matchInfo.actorsNames.ContainsKey(teamMember.playerId))
                    {
                        playerName = matchInfo.actorsNames[teamMember.playerId];
                    }
                    // Elements that are not PostCombatTeamMemberElement are left in the panel but
                    // not recorded or filled.
                    var element = panel.AddElement() as PostCombatTeamMemberElement;
                    if (element==null)
                    {
                        continue;
                    }

                    // The local player's row uses PlayerLineTextColor instead of the team colour.
                    // The numeric stats are passed as big-value formatted strings, and the reward
                    // slots are 0 and CurrencyCount.Void.
                    element.SetValues(teamMember.playerId, 
                                      teamMember.store, 
                                      playerName, 
                                      Player.id.Equals(teamMember.playerId) ? _context.View.PlayerLineTextColor : textColor,
                                      UIUtils.GetFormatedStringForBigValues(teamMember.damage),
                                      UIUtils.GetFormatedStringForBigValues(teamMember.kills),
                                      UIUtils.GetFormatedStringForBigValues(teamMember.capturedPoints),
                                      UIUtils.GetFormatedStringForBigValues(teamMember.CaptureScores),
                                      0,
                                      CurrencyCount.Void,
                                      (i % 2) == 1 ,
                                      Player.id.Equals(teamMember.playerId), _context.PlayerProfilesSubService.GetPlayerInfo(teamMember.playerId));
                    TeamMemberLines.Add(element);
                    
                }
            }
        }
    }
}
