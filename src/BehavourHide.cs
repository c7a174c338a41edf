/*
 * Animator state behaviour that raises OnHideComplete through SafeInvoke when its state exits.
 */
using UnityEngine;
using Scripts.Utils;
using System;

public class BehavourHide : StateMachineBehaviour
{
    public event Action OnHideComplete;

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnHideComplete.SafeInvoke();
    }
}
