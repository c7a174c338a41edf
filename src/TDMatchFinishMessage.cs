/*
 * The team-deathmatch version of the finish banner. It reads the finish reason from the TDMMatch
 * and shows frag-time or kill texts, with no beacon case. It also handles ConnectionIssues by
 * showing the connection view before leaving. The same two real-time waits come before the banner
 * and before the Leave call.
 */
using UnityEngine;
using System.Collections;
using GameUI;
using UnityEngine.UI;
using Game.Core;
using Game.Localization;
using Game.Actor;
using Game.Match;

public class TDMatchFinishMessage : MatchFinishMessage
{
    /// <summary>
    /// These are separate from the base class's private tags of the same names; only this class's
    /// ShowMessage uses them.
    /// </summary>
    private const string CombatWinTimeTag = "combat/WinFragsTime";
    private const string CombatWinKillTag = "combat/WinRobotsKill";

    private const string CombatLoseTimeTag = "combat/LoseFragsTime";
    private const string CombatLoseKillTag = "combat/LoseRobotsKill";

    protected override void MatchFinished(MatchState newMatchState, MatchState prevMatchState)
    {
        TDMMatch match = Game.Match.Match.instance as TDMMatch;
        // This assumes the running match is a TDMMatch; any other match makes the cast null, and
        // reading FinishReason then throws.
        KOHGame.FinishReason finishReason = match.FinishReason;
        TryShowMessage(newMatchState, finishReason);
    }

    protected override IEnumerator ShowMessage(MatchState newMatchState, KOHGame.FinishReason finishReason)
    {
        yield return new WaitForSecondsRealtime(_showMessageTimeout);

        LeaveMatchReason reason = LeaveMatchReason.match_finish_message;

        switch (newMatchState)
        {
            case MatchState.Victory:
                _win.SetActive(true);
                switch (finishReason)
                {
                    case KOHGame.FinishReason.Kills:
                        _winDesc.text = Localization.GetText(CombatWinKillTag);
                        break;
                    // Scores, None and every other reason show the frags-time text.
                    default:
                        _winDesc.text = Localization.GetText(CombatWinTimeTag);
                        break;
                }

                PlaySound(BattleSoundType.MatchFinishVictory);
                break;

            case MatchState.Defeat:
                _lose.SetActive(true);
                switch (finishReason)
                {
                    case KOHGame.FinishReason.Kills:
                        _loseDesc.text = Localization.GetText(CombatLoseKillTag);
                        break;
                    default:
                        _loseDesc.text = Localization.GetText(CombatLoseTimeTag);
                        break;
                }

                PlaySound(BattleSoundType.MatchFinishDefeat);
                break;

            case MatchState.Draw:
                _draw.SetActive(true);
                PlaySound(BattleSoundType.MatchFinishDraw);
                break;

            case MatchState.Abort:
                if (finishReason == KOHGame.FinishReason.Busy)
                {
                    MatchContext.BattleViewsNavigator.Show<BusyMessageView>();
                    reason = LeaveMatchReason.leave_from_connection;
                }
                break;

            // Connection problems get their own view and the connection leave reason, and leave
            // after the same delay.
            case MatchState.ConnectionIssues:
                MatchContext.BattleViewsNavigator.Show<BattleConnectionView>();
                reason = LeaveMatchReason.leave_from_connection;
                break;
        }

        // The second wait keeps the banner or view on screen before Leave.
        yield return new WaitForSecondsRealtime(_leaveTimeout);

        Leave(reason);
    }
}
