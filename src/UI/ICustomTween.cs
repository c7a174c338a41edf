using System;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// A scripted movement to a target and back, with its progress.
    /// </summary>
    public interface ICustomTween
    {
        bool InProgress { get; }

        bool StartMovement(Transform target, float idleDuration, Action onFinished);

        void Reset();

        void Hide();
    }

    /// <summary>
    /// Stages of a BaloonTween, in the order they run.
    /// </summary>
    public enum BaloonTweenStates
    {
        NotStarted,
        Forward,
        Idle,
        Backward
    }
}
