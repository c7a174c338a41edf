/*
 * Timer that counts down in unscaled wall-clock time, read from Time.realtimeSinceStartup, so it
 * ignores Time.timeScale.
 */
using UnityEngine;

namespace Game.Utils.Timers {
  public class RealTimeTimer : Timer {
    /// <summary>
    /// Mirrors whether the state is Ticking; Update advances the countdown only while this is true.
    /// </summary>
    private bool _ticking;
    private float _previousTime;

    protected override void StateSet(TimerState state) {
      _ticking = state == TimerState.Ticking;
      // The timer stays enabled while paused so that Update keeps refreshing _previousTime. On
      // resume, the first delta then covers one frame, not the whole pause.
      enabled = state == TimerState.Ticking || state == TimerState.Paused;
      // Resetting here keeps time spent before a start or resume out of the first delta.
      _previousTime = Time.realtimeSinceStartup;
    }

    private void Update() {
      var currentTime = Time.realtimeSinceStartup;
      if(_ticking) {
        Tick(currentTime - _previousTime);
      }
      // Updated every frame, even when not ticking, so each delta spans exactly the time since the
      // last Update.
      _previousTime = currentTime;
    }
  }
}
