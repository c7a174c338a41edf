/*
 * Shows king-of-the-hill score on a progress component, either for the local team or for every
 * other team. With progressDecrease on, the bar starts at the win score and counts down; otherwise
 * it counts up from zero.
 */
using Game.Common;
using Game.UI;
using Game.Match;
using UnityEngine;
using UnityEngine.UI;

public class KOHTeamScoreHUD : MonoBehaviour
{
    public bool friendlyTeam;

    private IKOHMatch _kohInstance;
    private int _friendlyTeamId;

    [SerializeField]
    private MonoBehaviour _scoreComponent;

    private void Start()
    {
        _kohInstance = Game.Match.Match.instance as IKOHMatch;
        if(_kohInstance != null)
        {
            SubscribeToEvents();
            SetProgressBarMax();
            _friendlyTeamId = ((Game.Match.ITeamMatch)_kohInstance).team.index;
        }
    }

    public bool progressDecrease = true;
    private void SetProgressBarMax()
    {
        var range = _scoreComponent as IRangeDependent;
        if (range != null)
        {
            range.max = _kohInstance.winScoreValue;
        }
        (_scoreComponent as IFloatValueDependent).floatValue = progressDecrease ? _kohInstance.winScoreValue : 0;
    }

    private void SubscribeToEvents()
    {
        if(_kohInstance != null && _kohInstance.kohGame != null)
        {
            _kohInstance.kohGame.TeamScoreChangedEvent += TeamScoreChanged;
        }
    }

    private void UnsubscribeFromEvents()
    {
        if(_kohInstance != null && _kohInstance.kohGame != null)
        {
            _kohInstance.kohGame.TeamScoreChangedEvent -= TeamScoreChanged;
        }
    }

    private void OnDestroy()
    {
        UnsubscribeFromEvents();
        _kohInstance = null;
        _scoreComponent = null;
    }

    private void TeamScoreChanged(int teamIdx,int score)
    {
        // With friendlyTeam off, any team other than the local one updates the bar, so with
        // several opposing teams the bar shows whichever scored last.
        if (friendlyTeam && teamIdx == _friendlyTeamId || !friendlyTeam && teamIdx != _friendlyTeamId)
        {
            UpdateProgressBar(score);
        }
    }

    /// <summary>
    /// In decreasing mode the bar shows what is left: a win score of 100 and a score of 30 give 70.
    /// </summary>
    private void UpdateProgressBar(int score)
    {
        (_scoreComponent as IFloatValueDependent).floatValue = progressDecrease ? (float)(_kohInstance.winScoreValue - score) : score;
    }
}
