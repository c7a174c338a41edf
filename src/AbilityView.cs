/*
 * Button view for an ability with five visual states. SetState either applies a state at once or,
 * when given a positive duration, first shows a placeholder look. It then fills _reloadingProgress
 * in real time, shows a countdown when the duration is long enough, and switches to the requested
 * state at the end. On that switch it may post a ready sound. Clicks are raised as ActionEvent
 * unless the view is Broken, and drags are passed on as OnDragEvent.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Game.UI;
using Game.Common;
using Game.Mail;
using Scripts.Utils;

public class AbilityView : MonoBehaviour, IActionEventProvider
{
    public enum State { Inactive, Reloading, Active, Processing, Broken}

    [SerializeField] protected Button _button;
    [SerializeField] protected GameObject _processingIndicator;
    [SerializeField] protected GameObject _broken;
    [SerializeField] protected TimerUpgrade _text;
    [SerializeField] protected Image _icon;
    [SerializeField] protected Color _disabledIcon;
    [SerializeField] protected GameObject _reloadingPanel;
    [SerializeField] protected ImageFloatValueRange _reloadingProgress;
    /// <summary>
    /// Durations shorter than this, default 1 second, get only the progress fill and no countdown
    /// text.
    /// </summary>
    [SerializeField] protected float _minTimeToShowTimer = 1;

    public event Action<IActionEventProvider> ActionEvent;

    public event Action<BaseEventData> OnDragEvent;

    protected State _state;
    private Coroutine _reloadingCoroutine;

    /// <summary>
    /// The view begins as Inactive with its visuals applied at once.
    /// </summary>
    protected virtual void Start()
    {       
        _state = State.Inactive;
        SwitchState();
    }

    /// <summary>
    /// Nothing happens while the view is Broken or when no handler is subscribed.
    /// </summary>
    public void OnClick()
    {
        if (_state != State.Broken && ActionEvent != null)
        {
            ActionEvent(this);            
        }
    }

    public void OnDrag(BaseEventData data)
    {
        OnDragEvent.SafeInvoke(data);
    }

    public virtual void SetState(State state, float duration = 0)
    {

        // Cancelling the earlier countdown keeps a stale coroutine from applying an old target
        // state later.
        if (_reloadingCoroutine != null)
        {
            StopCoroutine(_reloadingCoroutine);
            _reloadingCoroutine = null;
        }

        // The text is hidden first, so a zero or short duration leaves no old countdown on screen.
        _text.Hide();

        if (duration > 0)
        {            
            _reloadingProgress.max = duration;
            // The placeholder look is Processing when the target is Active, and Reloading
            // otherwise. For example, SetState(Inactive, 3) shows Reloading for 3 seconds, then
            // Inactive, and posts the ready sound.
            _state = state == State.Active ? State.Processing : State.Reloading;//fake state for show  reloading
            SwitchState();
            // During the countdown _state already holds the target, so OnClick and
            // SendPlaySoundMessage act on the real state.
            _state = state;
            // The timer is shown after SwitchState because SwitchState clears the text.
            if (duration >= _minTimeToShowTimer)
            {
                _text.Show(duration);
            }
            _reloadingCoroutine = StartCoroutine(ReloadingCoroutine(duration));
        }
        else
        {
            _state = state;
            SwitchState();
        }
    }

    protected virtual void SwitchState()
    {
        switch (_state)
        {
            case State.Inactive:
                _button.interactable = true;
                ChangeIconById.Change("Inactive", _icon.gameObject);
                _icon.color = Color.white;
                _processingIndicator.SetActive(false);
                _reloadingPanel.SetActive(false);
                break;

            case State.Reloading:
                _button.interactable = false;
                _icon.color = _disabledIcon;
                _processingIndicator.SetActive(false);
                _reloadingPanel.SetActive(true);
                
                break;

            case State.Active:
                _button.interactable = true;
                ChangeIconById.Change("Active", _icon.gameObject);
                _icon.color = Color.white;
                _processingIndicator.SetActive(false);
                _reloadingPanel.SetActive(false);
                break;

            case State.Processing:
                _button.interactable = false;
                _icon.color = _disabledIcon;
                _processingIndicator.SetActive(true);
                _reloadingPanel.SetActive(false);
                break;
            case State.Broken:
                _button.interactable = false;
                _icon.color = _disabledIcon;
                _broken.SetActive(true);
                _processingIndicator.SetActive(false);
                _reloadingPanel.SetActive(false);
                break;
            default:
                break;
        }

        _text.SetTextAndStopCountdown(string.Empty);
    }
       

    private IEnumerator ReloadingCoroutine(float duration)
    {
        var startTime = Time.realtimeSinceStartup;
        var currentTime = Time.realtimeSinceStartup;
        var endTime = Time.realtimeSinceStartup + duration;

        while (currentTime < endTime)
        {
            // The value is elapsed seconds, which matches the maximum set to the duration.
            _reloadingProgress.floatValue = currentTime - startTime;
            yield return null;
            // Unlike AbilityChargeView, this countdown cannot be paused.
            currentTime = Time.realtimeSinceStartup;
        }

        _reloadingCoroutine = null;

        // The target state is applied first so that the sound check below sees it.
        SwitchState();
        SendPlaySoundMessage();
    }

    protected virtual void SendPlaySoundMessage()
    {
        // The ready sound is posted only when the state reached after a countdown is Inactive.
        if (_state == State.Inactive)
        {
            MailMessenger.AddMessageToInbox(new PlaySoundMailMessage(BattleSoundType.AbilityIsReady));
        }
    }
}
