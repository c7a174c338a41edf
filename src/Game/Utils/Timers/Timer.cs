/*
 * Abstract countdown component whose subclasses supply the clock. StartTimer loads the remaining
 * time from InitialTime and moves to Ticking. Each subclass calls Tick with elapsed time from its
 * own Update. When the remaining time runs out, Stop sets Stopped and raises Expired. Every real
 * state change goes through the State setter, which calls the subclass's StateSet so the subclass
 * can enable or disable itself. Start applies the initial Uninitialized state once, because the
 * setter ignores a value equal to the current one.
 */
using System;
using Scripts.Utils;
using UnityEngine;

namespace Game.Utils.Timers {
  public abstract class Timer : MonoBehaviour {
    public enum TimerState {
      Uninitialized, Ticking, Paused, Stopped
    }

    [SerializeField]
    private float _time;


    private float _remainingTime;
    private TimerState _state;

    public float InitialTime {
      get { return _time; }
      set { _time = value; }
    }

    public float RemainingTime {
      get { return _remainingTime; }
    }

    public TimerState State {
      get { return _state; }
      private set {
        // Assigning the same state again does nothing, so StateSet runs only on real transitions.
        if(_state == value) {
          return;
        }
        _state = value;
        StateSet(_state);
      }
    }

    public event Action Expired;
     
    /// <summary>
    /// From Uninitialized or Stopped the countdown always restarts from InitialTime. From Ticking
    /// or Paused it resumes with the time left, unless forceNew is true.
    /// </summary>
    public void StartTimer(bool forceNew = false) {
      switch(State) {
        case TimerState.Uninitialized:
        case TimerState.Stopped:
          _remainingTime = _time;
          break;
        case TimerState.Ticking:
        case TimerState.Paused:
          if(forceNew) {
            _remainingTime = _time;
          }
          break;
      }

      State = TimerState.Ticking;
    }

    public void Pause() {
      if(State != TimerState.Ticking) {
        return;
      }
      
      State = TimerState.Paused;
    }

    public void Stop() {
      switch(State) {
        case TimerState.Uninitialized:
        case TimerState.Stopped:
          return;
        case TimerState.Ticking:
        case TimerState.Paused:
          State = TimerState.Stopped;
          // Expired is raised on every transition to Stopped, whether the countdown ran out or a
          // caller stopped the timer early.
          Expired.SafeInvoke();
          break;
      }
    }

    protected void Tick(float delta) {
      _remainingTime -= delta;
      // The check treats zero and any negative value as expired. Example: 0.01 remaining minus a
      // 0.016 delta gives -0.006, so Stop runs on that frame.
      if(_remainingTime < float.Epsilon) {
        Stop();
      }
    }

    private void Start() {
      if(_state == TimerState.Uninitialized) {
        // Calls StateSet directly because the State setter would skip an unchanged value; in the
        // subclasses shown, this disables an unstarted timer.
        StateSet(_state);
      }
    }

    protected abstract void StateSet(TimerState state);
  }
}
