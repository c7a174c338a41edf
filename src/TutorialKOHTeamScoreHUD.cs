/*
 * Drives a score bar for one side in the tutorial capture-zone match. At start it sets the bar's
 * max to the win score when the component takes a range, then fills the bar full or empty
 * depending on progressDecrease. Each TeamScoreChanged for the chosen side then sets the bar to
 * the score, or to what remains of it. The friendly team index comes from the player actor's team
 * and is updated on PlayerActor changes.
 */
using UnityEngine;
using Game.Common;
using Game.Actor;
using Game.Team;
using Game.Match;

public class TutorialKOHTeamScoreHUD : MonoBehaviour
{
    public bool friendlyTeam;

    private TutorialKOHMatch _kohInstance;
    /// <summary>
    /// This stays 0 until a player actor with a team appears, so earlier events are compared
    /// against team 0.
    /// </summary>
    private int _friendlyTeamId;

    /// <summary>
    /// This component must implement IFloatValueDependent; IRangeDependent is optional.
    /// </summary>
    [SerializeField] private MonoBehaviour _scoreComponent;
    //if true - progress bar decrease
    public bool progressDecrease = true;

    private void Start()
    {
        _kohInstance = Game.Match.Match.instance as TutorialKOHMatch;

        if (_kohInstance != null)
        {
            SubscribeToEvents();
            SetProgressBarMax();
        }
    }

    private void SetProgressBarMax()
    {
        IRangeDependent rangeDependent = _scoreComponent as IRangeDependent;
        if(rangeDependent != null)
            rangeDependent.max = _kohInstance.winScore;
        (_scoreComponent as IFloatValueDependent).floatValue = progressDecrease ? _kohInstance.winScore : 0.0f;
    }

    private void SubscribeToEvents()
    {
        if (_kohInstance != null)
        {
            _kohInstance.TeamScoreChangedEvent += TeamScoreChanged;
        }

        PlayerActor.InstanceChangedEvent += PlayerActorChanged;
    }

    private void UnsubscribeFromEvents()
    {
        if (_kohInstance != null)
            _kohInstance.TeamScoreChangedEvent -= TeamScoreChanged;
        PlayerActor.InstanceChangedEvent -= PlayerActorChanged;
    }

    private void OnDestroy()
    {
        UnsubscribeFromEvents();

        _kohInstance = null;
        _scoreComponent = null;
    }

    private void TeamScoreChanged(int teamIdx, int score)
    {
        // && binds tighter than ||, so the friendly side matches its own team index and the enemy
        // side matches any other index.
        if(friendlyTeam && teamIdx == _friendlyTeamId || !friendlyTeam && teamIdx != _friendlyTeamId)
        {
            UpdateProgressBar(score);
        }
    }

    /// <summary>
    /// For example, with winScore 100 and score 30, a decreasing bar is set to 70 and an increasing
    /// bar to 30.
    /// </summary>
    private void UpdateProgressBar(int score)
    {
        (_scoreComponent as IFloatValueDependent).floatValue = progressDecrease ? _kohInstance.winScore - score : score;
    }

    private void PlayerActorChanged(IActor actor)
    {
        if (actor == null)
            return;

        ITeamMember teamMember = PlayerActor.instance as ITeamMember;
        if (teamMember != null)
            _friendlyTeamId = teamMember.Team.index;
    }
}
