/*
 * Shows the end-of-match banner for capture-zone matches, then leaves the match. MatchFinished
 * reads the finish reason from whichever match type is running and passes it, with the new state,
 * to TryShowMessage. ShowMessage is a coroutine with two steps. After a real-time delay it shows
 * the win, lose or draw object, picks a localized description from the finish reason and plays the
 * matching sound. After a second delay it calls Leave.
 */
using UnityEngine;
using System.Collections;
using GameUI;
using UnityEngine.UI;
using Game.Core;
using Game.Localization;
using Game.Actor;
using Game.Match;

public class MatchFinishMessage : BaseMatchFinishMessage
{
    [SerializeField] protected GameObject _win;
    [SerializeField] protected GameObject _lose;
    [SerializeField] protected GameObject _draw;
    [SerializeField] protected Text _winDesc;
    [SerializeField] protected Text _loseDesc;

    private const string CombatWinTimeTag = "combat/WinTime";
    private const string CombatWinBeaconTag = "combat/WinBeacon";
    private const string CombatWinKillTag = "combat/WinRobotsKill";

    private const string CombatLoseTimeTag = "combat/LoseTime";
    private const string CombatLoseBeaconTag = "combat/LoseBeacon";
    private const string CombatLoseKillTag = "combat/LoseRobotsKill";

    protected override void MatchFinished(MatchState newMatchState, MatchState prevMatchState)
    {
        // None remains when the match is neither type, and it later falls through to the
        // time-based texts.
        KOHGame.FinishReason finishReason = KOHGame.FinishReason.None;
        // IKOHMatch is checked first, so a match that is both types takes its reason from kohGame.
        if (Game.Match.Match.instance is IKOHMatch)
        {
            finishReason = (Game.Match.Match.instance as IKOHMatch).kohGame.finishReason;
        } else if (Game.Match.Match.instance is KingOfTheHillMatch)
        {
            finishReason = (Game.Match.Match.instance as KingOfTheHillMatch).KingOfTheHillModel.FinishReason;
        }
        TryShowMessage(newMatchState, finishReason);
    }

    protected override IEnumerator ShowMessage(MatchState newMatchState, KOHGame.FinishReason finishReason)
    {
        // The real-time wait ignores Time.timeScale, so the delay still runs out if the game is
        // paused or slowed.
        yield return new WaitForSecondsRealtime(_showMessageTimeout);

        // This is the default leave reason; only a Busy abort replaces it.
        LeaveMatchReason reason = LeaveMatchReason.match_finish_message;

        switch (newMatchState)
        {
            case MatchState.Victory:
                _win.SetActive(true);
                switch (finishReason)
                {
                    case  KOHGame.FinishReason.Kills:
                        _winDesc.text = Localization.GetText(CombatWinKillTag);
                        break;
                    case KOHGame.FinishReason.Scores:
                        _winDesc.text = Localization.GetText(CombatWinBeaconTag);
                        break;
                    // Every reason other than Kills or Scores, including None, shows the
                    // time-based victory text.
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
                    case KOHGame.FinishReason.Scores:
                        _loseDesc.text = Localization.GetText(CombatLoseBeaconTag);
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

            // An abort for any reason other than Busy shows nothing and leaves with the default
            // reason after the same delay.
            case MatchState.Abort:
                if (finishReason == KOHGame.FinishReason.Busy)
                {
                    MatchContext.BattleViewsNavigator.Show<BusyMessageView>();
                    reason = LeaveMatchReason.leave_from_connection;
                }
                break;
        }

        // The second wait keeps the banner on screen before the match is left.
        yield return new WaitForSecondsRealtime(_leaveTimeout);

        Leave(reason);
    }
}
