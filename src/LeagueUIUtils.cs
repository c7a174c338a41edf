/*
 * Post-battle league UI helpers. One decides whether the league challenge hint may appear for a
 * match. The other opens a popup when a battle moved the player to a new division, and chooses the
 * popup by whether chests are enabled.
 */
using BattleMechs.Client.Message.Duel;
using Game.Core;
using Game.Logger;
using Game.Match;
using GameUI;
using UnityEngine;

public static class LeagueUIUtils {
    public static bool CanShowLeagueChallengeHint(IMatchInfo match) {
        bool matchComplete = MatchUIUtils.CheckResultsCompleted(match);
        // An incomplete match or one without league data never shows the hint.
        if (!matchComplete || match.matchResult.League == null) {
            return false;
        }
        bool leagueChanged = match.matchResult.League.ChangeDivision != null;
        // This reads Transition.To directly, so it expects Transition and To to be set whenever
        // League is present.
        bool transitionGiven = match.matchResult.League.Transition.To.Division != null;

        // All three conditions must hold: leagues are available, a target division is given, and a
        // division change is present.
        if (!MenuContext.LeagueManager.IsLeagueAvailable() || !transitionGiven || !leagueChanged) {
            return false;
        }

        return true;
    }

    public static void CheckDivisionChangeAndShowPopup(BattleResultInfo battleResultInfo) {
        var message = battleResultInfo.leagueResult;
        if (MenuContext.LeagueManager.IsLeagueAvailable() && MenuContext.LeagueManager.CheckTransitionToNewDivision(message)) {
            // When either chest system is on, the info popup shows the result, and otherwise the
            // reward popup presents it.
            if (MenuContext.ChestService.RegularChestsEnabled || MenuContext.BattleChestService.BattleChestsEnabled) {
                LeagueInfoPopup.CreateLeagueResult(message);
            } else {
                LeagueRewardPopup.Create(message);
            }
        }
    }
}
