/*
 * Shows one side's king-of-the-hill score on a progress component, with the match's target score
 * as the range. Score events come from the match's model, which may not exist at Start, so a
 * match-connected message attaches the handler again and resets the bar's range and starting
 * value.
 */
using System;
using Game.Common;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;
using Game.Mail;
using Game.Match;

public class KothTeamScoreHUD : MonoBehaviour
    , IMailSubscriber<KingOfTheHillMatchConnectedMessage>
{

    [SerializeField]
    private bool _friendlyTeam;
    [SerializeField]
    private MonoBehaviour _scoreComponent;
    [SerializeField]
    private bool _progressDecrease = true;

    KingOfTheHillMatch _match;
    private int _friendlyTeamId;

    #region mail received

    public void MailReceived(KingOfTheHillMatchConnectedMessage message)
    {
        // Removing before adding keeps a single handler attached when Start already subscribed or
        // the message arrives more than once.
        if (_match.KingOfTheHillModel != null)
        {
            _match.KingOfTheHillModel.TeamScoreChangedEvent -= TeamScoreChanged;
            _match.KingOfTheHillModel.TeamScoreChangedEvent += TeamScoreChanged;
        }
        // The bar goes back to its starting value: full in decreasing mode, zero otherwise.
        SetProgressBarMax();
    }

    #endregion

    void Start()
    {
        _match = (Game.Match.Match.instance as KingOfTheHillMatch);
        if(_match == null)
        {
            // Without a king-of-the-hill match there is no subscription, and OnDestroy then
            // skips unsubscribing.
            return;
        }

        SubscribeToEvents();
        _friendlyTeamId = _match.team.index;
    }

    private void SetProgressBarMax()
    {        
        var range = _scoreComponent as IRangeDependent;

        // Without a model nothing is set, the range included, until a later connected message
        // calls this again.
        if (_match.KingOfTheHillModel == null)
        {
            return;
        }

        if (range != null)
        {
            range.max = _match.KingOfTheHillTargetScores;
        }
        (_scoreComponent as IFloatValueDependent).floatValue = _progressDecrease ? _match.KingOfTheHillTargetScores : 0;
    }

    private void SubscribeToEvents()
    {
        if(_match.KingOfTheHillModel != null)
        {
            // Only subscribed if the model exists at Start. A model created later is hooked
            // up when the match-connected message arrives.
            _match.KingOfTheHillModel.TeamScoreChangedEvent += TeamScoreChanged;        
        }
        MailMessenger.Subscribe<KingOfTheHillMatchConnectedMessage>(this);
    }

    private void UnsubscribeFromEvents()
    {
        if(_match == null)
        {
            return;
        }
        if(_match.KingOfTheHillModel != null)
        {
            _match.KingOfTheHillModel.TeamScoreChangedEvent -= TeamScoreChanged;
        }
        MailMessenger.Unsubscribe<KingOfTheHillMatchConnectedMessage>(this);
    }

    private void OnDestroy()
    {
        UnsubscribeFromEvents();
        _match = null;
        _scoreComponent = null;
    }

    private void TeamScoreChanged(int teamIdx, int score)
    {
        // With _friendlyTeam off, every team other than the local one drives the bar.
        if (_friendlyTeam && teamIdx == _friendlyTeamId || !_friendlyTeam && teamIdx != _friendlyTeamId)
        {
            UpdateProgressBar(score);
        }
    }

    /// <summary>
    /// Decreasing mode shows what remains to reach the target: a target of 50 and a score of 20
    /// give 30.
    /// </summary>
    private void UpdateProgressBar(int score)
    {
        (_scoreComponent as IFloatValueDependent).floatValue = _progressDecrease
            ? ( _match.KingOfTheHillTargetScores - score)
            : score;
    }
}
