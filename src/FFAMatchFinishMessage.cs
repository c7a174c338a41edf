/*
 * Shows the free-for-all result banner when a match ends and then leaves the match. MatchFinished
 * copies the local player's place and score from the FreeForAllMatch model into _place and _frag,
 * which ShowMessage reads after its first real-time delay. ShowMessage picks a podium panel for
 * places one to three with a positive score and the loser panel otherwise, fills localized texts
 * and plays the matching sound, then waits again and calls Leave.
 */
using System.Collections;
using Solvovel.App.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class FFAMatchFinishMessage : BaseMatchFinishMessage
{
    [SerializeField] private GameObject _firstResult;
    [SerializeField] private GameObject _secondResult;
    [SerializeField] private GameObject _thirdResult;
    [SerializeField] private GameObject _looserResult;
    [SerializeField] private Text _looserMainText;
    [SerializeField] private Text _firstResultDesc;
    [SerializeField] private Text _secondResultDesc;
    [SerializeField] private Text _thirdResultDesc;
    [SerializeField] private Text _looserResultDesc;

    private int _place;
    private int _frag;

    private const string MainTextKeyPattern = @"combat/FFARoundFinished{0}";
    private const string WinnerDescKeyPattern = @"combat/FFARoundFinished{0}desc";
    private const string LooserDescKey = @"combat/FFARoundFinished4-12desc";
    private const int WinnersCount = 3;


    protected override void MatchFinished(Game.Match.MatchState newMatchState, Game.Match.MatchState prevMatchState)
    {
        // When the current match is not a FreeForAllMatch or has no model, the reason stays None
        // and _place and _frag keep their earlier values, zero on a fresh instance.
        var finishReason = KOHGame.FinishReason.None;
        var ffaMatch = Game.Match.Match.instance as FreeForAllMatch;

        if (ffaMatch != null && ffaMatch.FreeForAllModel != null)
        {
            finishReason = ffaMatch.FreeForAllModel.FinishReason;
            _place = ffaMatch.FreeForAllModel.MyPlace;
            _frag = ffaMatch.FreeForAllModel.MyScore;
        }

        TryShowMessage(newMatchState, finishReason);
    }

    protected override IEnumerator ShowMessage(Game.Match.MatchState newMatchState, KOHGame.FinishReason finishReason)
    {
        // WaitForSecondsRealtime counts unscaled time, so both delays still elapse while
        // Time.timeScale is zero.
        yield return new WaitForSecondsRealtime(_showMessageTimeout);

        // A place above the match's MaxTeamSize is logged and shows no panel, but Leave still runs
        // after the second delay.
        if (_place <= Game.Match.Match.instance.MaxTeamSize)
        {
            // A score of zero or less gets the loser panel even in first place, with only the
            // place text and no description. Example: place 1 with score 0 uses key
            // combat/FFARoundFinished1 and hides the description.
            if (_frag <= 0)
            {
                _looserResult.SetActive(true);
                var mainTextKey = string.Format(MainTextKeyPattern, _place);
                _looserMainText.text = Game.Localization.Localization.GetText(mainTextKey, true);
                _looserResultDesc.TrySetActive(false);
                PlaySound(BattleSoundType.MatchFinishLooser);
            }
            else
            {
                switch (_place)
                {
                    case 1:
                        _firstResult.SetActive(true);
                        _firstResultDesc.text = GetResultDesc();
                        PlaySound(BattleSoundType.MatchFinishFirst);
                        break;
                    case 2:
                        _secondResult.SetActive(true);
                        _secondResultDesc.text = GetResultDesc();
                        PlaySound(BattleSoundType.MatchFinishSecond);
                        break;
                    case 3:
                        _thirdResult.SetActive(true);
                        _thirdResultDesc.text = GetResultDesc();
                        PlaySound(BattleSoundType.MatchFinishThird);
                        break;
                    // Places from four up to MaxTeamSize land here; place 5 with score 3 shows
                    // main text combat/FFARoundFinished5 and the shared loser description
                    // formatted with 3.
                    default:
                        _looserResult.SetActive(true);
                        var mainTextKey = string.Format(MainTextKeyPattern, _place);
                        _looserMainText.text = Game.Localization.Localization.GetText(mainTextKey, true);
                        _looserResultDesc.text = GetResultDesc();
                        PlaySound(BattleSoundType.MatchFinishLooser);
                        break;
                }
            }
        }
        else
        {
            Debug.LogErrorFormat("[MatchFinishMessage] invalid place = {0}", _place);
        }

        yield return new WaitForSecondsRealtime(_leaveTimeout);

        Leave(Game.Match.LeaveMatchReason.match_finish_message);
    }

    private string GetResultDesc()
    {
        // Place 2 gives key combat/FFARoundFinished2desc, while any place above WinnersCount uses
        // the fixed LooserDescKey; the score is the format argument in both cases.
        var desckey = _place <= WinnersCount ? string.Format(WinnerDescKeyPattern, _place) : LooserDescKey;
        return Game.Localization.Localization.GetFormattedText(desckey, _frag);
    }
}
