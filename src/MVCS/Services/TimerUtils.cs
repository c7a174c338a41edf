/*
 * Coroutine helper that waits the given number of seconds, converting the long to float for
 * WaitForSeconds, and then runs onComplete. It only runs when started as a coroutine.
 */
using System;
using System.Collections;
using UnityEngine;

namespace MVCS.Services
{
    public static class TimerUtils
    {
        public static IEnumerator WaitFor(long seconds, Action onComplete)
        {
            yield return new WaitForSeconds(seconds);
            onComplete();
        }
    }
}
