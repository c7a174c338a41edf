using System.Collections;
using UnityEngine;

namespace GameUI
{
    /// <summary>
    /// Runs coroutines for objects that are not behaviours.
    /// </summary>
    public interface ICoroutineRunner
    {
        Coroutine Start(IEnumerator coroutine);

        void Stop(Coroutine key);
    }
}
