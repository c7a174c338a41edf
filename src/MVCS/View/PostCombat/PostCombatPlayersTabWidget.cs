/*
 * Builds one players-list row per score line of the last match, using the order from
 * MatchUIUtils.CombineFFATeams. Each row gets the account name, formatted damage, frags, first
 * money entry, its 1-based rank, and a flag marking the local player.
 */
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Battle;
using Game.Core;
using Game.Logger;
using UnityEngine;

namespace MVCS.View.PostCombat
{
    /// <summary>
    /// Shows tab with score lines for each player in each team
    /// </summary>
    public class PostCombatPlayersTabWidget : PostCombatTeamTabWidgetBase
    {
        public override void FillValues()
        {
            // A fresh list is created on every call, so rows from earlier calls are not kept in
            // TeamMemberLines.
            TeamMemberLines = new System.Collections.Generic.List<PostCombatTeamMemberElement>();
            var match = ApplicationContext.MatchStorage.LastMatchInfo;
            var lines = MatchUIUtils.CombineFFATeams(match);

            for (var i = 0; i < lines.Count; i++)
            {
                var line = lines[i];
                var accountName = string.Empty;
                // A player missing from actorsNames is shown with an empty name.
                if (match.actorsNames.ContainsKey(line.playerId))
                {
                    accountName = match.actorsNames[line.playerId];
                }

                PostCombatPlayerListElement row = _context.View.PlayersListInfoPanel.AddElement() as PostCombatPlayerListElement;
                // Only the first money entry is shown; an empty list gives CurrencyCount.Void.
                CurrencyCount money = line.money.Count > 0
                    ? (CurrencyCount)line.money[0]
                    : CurrencyCount.Void;

                row.SetValues(line.playerId, line.store, accountName, UIUtils.GetFormatedStringForBigValues(line.damage), line.Frags, line.hard, money, i + 1, Player.id.Equals(line.playerId), _context.PlayerProfilesSubService.GetPlayerInfo(line.playerId));
                TeamMemberLines.Add(row);
            }
        }
    }
}
