/*
 * Timer that counts down by the scaled Time.deltaTime each frame; it is enabled only while
 * ticking, so Update does not run while the timer is paused or stopped.
 */
using UnityEngine;

namespace Game.Utils.Timers {
  public class VirtualTimeTimer : Timer {
    protected override void StateSet(TimerState state) {
      enabled = state == TimerState.Ticking;
    }

    private void Update() {
      Tick(Time.deltaTime);
    }
  }
}
