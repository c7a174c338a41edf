/*
 * Defers producing a value until a condition holds. It polls once per frame on a coroutine and
 * gives up after a timeout.
 */
using System;
using System.Collections;
using Game.Core;
using UnityEngine;

public class GenericAwaiter<TData> {
    private readonly Func<TData> _action;
    private readonly Func<bool> _condition;
    private readonly double _timeoutS;

    public GenericAwaiter(Func<TData> action, Func<bool> condition, TimeSpan timeout)
    {
        _action = action;
        _condition = condition;
        _timeoutS = timeout.TotalSeconds;
    }

    /// <summary>
    /// If the condition already holds, the callback runs synchronously; otherwise it runs later
    /// from the coroutine.
    /// </summary>
    public void Await(Action<TData> callback) {
        if(_condition())
            callback(_action());
        else
            ApplicationContext.CoroutineRunner.Start(Wait(callback));
    }

    public bool CheckCondition()
    {
        return _condition();
    }

    /// <summary>
    /// Elapsed time is the sum of frame deltas, so a 2 s timeout at 60 fps ends after about 120
    /// frames. On timeout the callback gets default(TData) and the action never runs.
    /// </summary>
    private IEnumerator Wait(Action<TData> callback)
    {
        var timeActiveS = 0f;
        var timeouted = false;
        while(!_condition() && !timeouted){
            timeActiveS += Time.deltaTime;
            // With a zero or negative timeout, the first check already passes.
            if (timeActiveS >= _timeoutS)
                timeouted = true;
            else
                yield return 0;
        }
        callback(timeouted ? default(TData) : _action());
    }
}
