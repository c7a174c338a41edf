/*
 * Keeps a countdown view showing the time left in the current match: matchStartTime plus
 * maxMatchDuration minus the real-time clock. For a running match it sets the view right away; for
 * one still in PreStart it waits for MatchStartedEvent. It refreshes the view on start-time
 * changes and on resume or refocus.
 */
using UnityEngine;
using Game.UI;

namespace Game.Match
{
    public class MatchEndTimeoutProvider : MonoBehaviour
    {
        [SerializeField]
        private CountdownTimerView _timer;

        private void Start()
        {
            if (Match.instance != null)
            {
                if (Match.instance.matchState == MatchState.InProgress)
                {
                    RestartTimeout();
                    // Subscribed only after the match has started, because Match clears this event
                    // at start.
                    Match.instance.MatchStartTimeChangedEvent += OnMatchStartTimeChanged;
                }
                else if (Match.instance.matchState == MatchState.PreStart)
                {
                    Match.instance.MatchStartedEvent += OnMatchStarted;
                }
            }
        }

        private void OnDestroy()
        {
            if (Match.instance != null)
            {
                Match.instance.MatchStartTimeChangedEvent -= OnMatchStartTimeChanged;
                // Removing a handler that was never added has no effect, so both are removed
                // whichever branch Start took.
                Match.instance.MatchStartedEvent -= OnMatchStarted;
            }
            _timer = null;
        }

        private void OnApplicationPause(bool pause)
        {
            if (!pause && Match.instance != null && Match.instance.matchState == MatchState.InProgress)
            {
                RestartTimeout();
            }
        }
        private void OnApplicationFocus(bool focus)
        {
            // Losing focus is treated as a pause, so regaining focus refreshes the countdown.
            OnApplicationPause(!focus);
        }

        private void OnMatchStarted()
        {
            RestartTimeout();
            Match.instance.MatchStartTimeChangedEvent += OnMatchStartTimeChanged;
        }

        private void OnMatchStartTimeChanged(float matchStartTime)
        {
            RestartTimeout();
        }

        private void RestartTimeout()
        {
            // Example: start 100, duration 300 and clock 250 set the view to 150.
            _timer.Value = Match.instance.matchStartTime + Match.instance.maxMatchDuration - Time.realtimeSinceStartup;
        }
    }
}
