/*
 * Fires the animator "Exit" trigger and reports completion through onComplete: at once when the
 * animator has no BehavourHide, otherwise when that behaviour's state exits.
 */
using System;
using UnityEngine;
using Scripts.Utils;

public class AnimationStateController : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;

    private const string ExitTrigger = "Exit";

    public void TriggerExitState(Action onComplete)
    {
        _animator.SetTrigger(ExitTrigger);

        var behaviour = _animator.GetBehaviour<BehavourHide>();

        if (behaviour == null)
        {
            onComplete.Invoke();
        }
        else
        {
            behaviour.OnHideComplete += onComplete;
        }
    }
}
