/*
 * Reads a finished match's score lines for the results UI. Three comparators rank players: capture
 * score for King of the Hill, frags for free-for-all, and in every case damage and then player id
 * as tie-breakers. BattleResultSortRules picks a comparator from the last stored match's type. The
 * other helpers group score lines by team and find a player's line. They also build the
 * human-player list for a multi-store info request, split team scores into allies and enemies, and
 * derive free-for-all place, frags and enemy labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Duel;
using BattleMechs.Client.Api.V1.Players;
using BattleMechs.Client.Message.Battle;
using BattleMechs.Client.Message.Duel;
using Game.Core;
using Game.Logger;
using Game.Match;

public static class MatchUIUtils {
    /// <summary>
    /// Higher damage sorts first. For example, damage 500 against 300 returns -1, which puts A
    /// ahead. Equal damage falls back to an ordinal comparison of player ids, so the order is
    /// deterministic.
    /// </summary>
    public static int BattleResultSortRulesCommon(ScoreLineMessage playerA, ScoreLineMessage playerB) {
        if (playerA.damage > playerB.damage) {
            return -1;
        } else if (playerA.damage < playerB.damage) {
            return 1;
        } else {
            return String.Compare(playerA.playerId, playerB.playerId, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Capture score decides first, and ties go to the common damage-then-id rule.
    /// </summary>
    public static int BattleResultSortRulesKoth(ScoreLineMessage playerA, ScoreLineMessage playerB) {
        if (playerA.CaptureScores > playerB.CaptureScores) {
            return -1;
        } else if (playerA.CaptureScores < playerB.CaptureScores) {
            return 1;
        } else {
            return BattleResultSortRulesCommon(playerA, playerB);
        }
    }

    /// <summary>
    /// Frags decide first, and ties go to the common damage-then-id rule.
    /// </summary>
    public static int BattleResultSortRulesFFA(ScoreLineMessage playerA, ScoreLineMessage playerB) {
        if (playerA.Frags > playerB.Frags) {
            return -1;
        } else if (playerA.Frags < playerB.Frags) {
            return 1;
        } else {
            return BattleResultSortRulesCommon(playerA, playerB);
        }
    }

    public static int BattleResultSortRules(ScoreLineMessage playerA, ScoreLineMessage playerB) {
        // The match type is read from ApplicationContext.MatchStorage.LastMatchInfo on every
        // comparison. The ranking therefore follows the last stored match, whatever lines are
        // being sorted.
        switch (ApplicationContext.MatchStorage.LastMatchInfo.MatchType) {
        case MatchType.KingOfTheHill:
            return BattleResultSortRulesKoth(playerA, playerB);
        case MatchType.FreeForAll:
            return BattleResultSortRulesFFA(playerA, playerB);
        default:
            return BattleResultSortRulesCommon(playerA, playerB);
        }
    }

    public static Dictionary<string, List<ScoreLineMessage>> GetTeamMemberScoreLines(Game.Logger.IMatchInfo info) {
        // Returns null rather than an empty dictionary when there are no scores. Each team list
        // keeps the scores' original order.
        if (info.matchResult.scores == null) {
            return null;
        }

        var result = new Dictionary<string, List<ScoreLineMessage>>();
        foreach (ScoreLineMessage scoreLine in info.matchResult.scores) {
            if (!result.ContainsKey(scoreLine.teamId)) {
                result.Add(scoreLine.teamId, new List<ScoreLineMessage>());
            }
            result[scoreLine.teamId].Add(scoreLine);
        }

        return result;
    }

    public static ScoreLineMessage PlayerScoreLine(Game.Logger.IMatchInfo info) {
        // Returns null when scores are null or no line has the local Player.id.
        return info.matchResult.scores != null ? info.matchResult.scores.FirstOrDefault(message => message.playerId.Equals(Player.id)) : null;
    }

    public static ScoreLineMessage PlayerScoreLine(Game.Logger.IMatchInfo info, string playerId) {
        return info.matchResult.scores != null ? info.matchResult.scores.FirstOrDefault(message => message.playerId.Equals(playerId)) : null;
    }

    public static List<GetPlayerInfoMultiStoreRequest.Player> GetLastBattlePlayerIds(Game.Logger.IMatchInfo info) {

        var players = new List<GetPlayerInfoMultiStoreRequest.Player>();
        // Never returns null. A null match, result or score list yields an empty list.
        if (info != null && info.matchResult != null && info.matchResult.scores != null) {
            foreach (var scoreLine in info.matchResult.scores) {
                var playerId = scoreLine.playerId;
                var store = scoreLine.store;
                // An id ending in _BOT, compared case-insensitively, marks a bot, and bots are
                // left out of the request.
                if (playerId.EndsWith("_BOT", StringComparison.OrdinalIgnoreCase))
                    continue;//skip bots
                // A score line without a store falls back to this build's client network platform.
                if (string.IsNullOrEmpty(store)) {
                    store = BuildSettings.BuildInfo.CurrentConfig.ClientNetworkPlatform;
                }

                players.Add(new GetPlayerInfoMultiStoreRequest.Player { Id = playerId, Store = store });
            }
        }
        return players;
    }

    public static TDMScore GetTDMScore(IMatchInfo match) {
        var result = new TDMScore();
        ScoreLineMessage playerScoreLine = PlayerScoreLine(match);
        if (playerScoreLine == null)
            return result;
        int teamId;
        // The team id is parsed and used as an index into TeamScores, and the enemy index is its
        // complement. For example, teamId 1 gives Allies = TeamScores[1] and Enemies =
        // TeamScores[0]. A non-numeric id or null TeamScores leaves the default TDMScore.
        if (int.TryParse(playerScoreLine.teamId, out teamId) && match.matchResult.TeamScores != null) {
            result.Allies = match.matchResult.TeamScores[teamId];
            result.Enemies = match.matchResult.TeamScores[1 - teamId];
        }
        return result;
    }

    public static string GetTeamPlayerId(IMatchInfo match) {
        var matchLogger = Game.Logs.LoggersRepository.Get(match.GetType());
        ScoreLineMessage playerScoreLine = PlayerScoreLine(match);
        string teamId;
        // This uses the local player's score line when present. Otherwise it falls back to
        // match.playerTeamId, or "0" when that is empty, and posts a diagnostic analytics event.
        if (playerScoreLine != null) {
            teamId = playerScoreLine.teamId;
        } else {
            teamId = !string.IsNullOrEmpty(match.playerTeamId) ? match.playerTeamId : "0";
            AnalyticsUtils.DiagnosticPostCombatNoPlayerScoreInMatchResults(match.battleId);
        }
        return teamId;
    }

    public static bool CheckResultsCompleted(IMatchInfo match) {
        // True only when the match, its result and the complete flag are all set.
        return match != null && match.matchResult != null && match.matchResult.complete;
    }

    //combine all teams in one list, sorted by frags
    public static List<ScoreLineMessage> CombineFFATeams(IMatchInfo match) {
        Dictionary<string, List<ScoreLineMessage>> scoreLinesByTeam = MatchUIUtils.GetTeamMemberScoreLines(match);
        var combinedList = new List<ScoreLineMessage>();
        if (scoreLinesByTeam == null) {
            return combinedList;
        }
        foreach (var key in scoreLinesByTeam.Keys) {
            combinedList.AddRange(scoreLinesByTeam[key]);
        }
        // This sorts with BattleResultSortRules, so the ranking key comes from the last stored
        // match's type. A null grouping returned earlier as an empty list.
        combinedList.Sort(BattleResultSortRules);
        return combinedList;
    }

    public static int MyPlaceInFFA(IMatchInfo match) {
        var combinedList = CombineFFATeams(match);
        // FindIndex returns -1 when the player is missing, so the result is a one-based place or
        // 0. For example, index 2 means 3rd place.
        int placeFFA = combinedList.FindIndex(x => string.Equals(x.playerId, Player.id)) + 1;
        return placeFFA;
    }

    public static int MyFragsInFFA(IMatchInfo match) {
        var combinedList = CombineFFATeams(match);
        // This searches by match.playerId, whereas MyPlaceInFFA uses Player.id. A missing line
        // gives 0 kills.
        var scoreLine = combinedList.Find(x => string.Equals(x.playerId, match.playerId));
        return scoreLine != null ? scoreLine.kills : 0;
    }

    public static string FFAEnemyNumber(string id) {
        const string defaultText = "-";

        // The local player and any id absent from the last match's actorsNames get the "-" label.
        if (string.Equals(id, Player.id)) {
            return defaultText;
        }

        var match = ApplicationContext.MatchStorage.LastMatchInfo;
        if (match.actorsNames.ContainsKey(id)) {
            return match.actorsNames[id];
        }

        return defaultText;
    }

    public static bool FFAShowEnemyNumbers() {
        var matchCustomParams = ApplicationContext.MatchStorage.LastMatchInfo.MatchCustomParams;
        string ffaNamingMode = string.Empty;
        if (matchCustomParams != null) {
            // A missing key sets ffaNamingMode to null, and null params keep it empty. Either way
            // the comparison below returns false.
            matchCustomParams.TryGetValue("ffaNamingModeKey", out ffaNamingMode);
        }
        return string.Equals(ffaNamingMode, "EnemyNumber");
    }
}
