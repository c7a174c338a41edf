/*
 * One notification entry. The panel sets its text and drives its animator with Show and Hide
 * triggers, then waits for the hide-finished event raised here before destroying the block.
 */
using System;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

public class NotificationBlock : MonoBehaviour
{
    [SerializeField] private Text _text;
    [SerializeField] private Animator _animator;

    public event Action<NotificationBlock> IsHideAnimationFinishedEvent;

    public void Show()
    {
        _animator.SetTrigger("Show");
    }

    public void Hide()
    {
        _animator.SetTrigger("Hide");
    }

    public void SetText(string text)
    {
        _text.text = text;
    }

    private void OnHideAnimationFinishedEvent()
    {
        // Passes this block, so one handler can serve many blocks.
        IsHideAnimationFinishedEvent.SafeInvoke(this);
    }
}
