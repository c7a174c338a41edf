/*
 * Drives an ability button that can show a timed transition between states, plus an optional
 * charge display. SetState either applies a state at once or shows an intermediate state. In the
 * second case it stores the target in _state and lets the ActiveCooldown coroutine apply it after
 * the duration. SwitchState maps each state to button interactivity, icon and processing
 * indicator. The charge methods only forward to the optional AbilityChargeView.
 */
using System.Collections;
using Game.Mail;
using GameUI;
using UnityEngine;

public class AbilityViewWithCharges : AbilityView
{
    [SerializeField] private AbilityChargeView _abilityChargeView;
    /// <summary>
    /// Handle of the pending delayed switch; null when no timer is running, so SetState knows
    /// whether there is one to cancel.
    /// </summary>
    private Coroutine _activeCooldownCoroutine;

    public override void SetState(State state, float duration = 0)
    {
        // Stopping an earlier timer first keeps it from applying a stale state after this call.
        if (_activeCooldownCoroutine != null)
        {
            StopCoroutine(_activeCooldownCoroutine);
            _activeCooldownCoroutine = null;
        }

        _text.Hide();

        if (duration > 0)
        {
            // Example: SetState(Active, 3) shows Processing now, then _state becomes Active and
            // the coroutine switches to it after 3 seconds; any other target shows Reloading in
            // the meantime.
            _state = state == State.Active ? State.Processing : State.Reloading;
            SwitchState();

            _state = state;
            _activeCooldownCoroutine = StartCoroutine(ActiveCooldown(duration));
            if (duration >= _minTimeToShowTimer)
            {
                _text.Show(duration);
            }
        }
        else
        {
            _state = state;
            SwitchState();
        }
    }

    public void SetMaxCharges(int maxCharges)
    {
        // Every charge method here is a no-op when no AbilityChargeView is assigned.
        if (_abilityChargeView != null)
        {
            _abilityChargeView.SetMaxCharges(maxCharges);
        }
    }

    public void SetCharges(int charges)
    {
        if (_abilityChargeView != null)
        {
            _abilityChargeView.SetCharges(charges);
        }
    }

    public void ShowChargeReloading(float duration)
    {
        if (_abilityChargeView != null)
        {
            _abilityChargeView.ShowChargeReloading(duration);
        }
    }

    public void ResumeChargeReloading()
    {
        if (_abilityChargeView != null)
        {
            _abilityChargeView.ReloadingUpdating = true;
        }
    }

    public void PauseChargeReloading()
    {
        if (_abilityChargeView != null)
        {
            _abilityChargeView.ReloadingUpdating = false;
        }
    }

    /// <summary>
    /// Reloading and Processing keep whatever icon sprite was set last and only tint it with
    /// _disabledIcon; Broken also shows the _broken object.
    /// </summary>
    protected override void SwitchState()
    {
        switch (_state)
        {
            case State.Inactive:
                _button.interactable = true;
                ChangeIconById.Change("Inactive", _icon.gameObject);
                _icon.color = Color.white;
                _processingIndicator.SetActive(false);
                break;
            case State.Reloading:
                _button.interactable = false;
                _icon.color = _disabledIcon;
                _processingIndicator.SetActive(false);
                break;
            case State.Active:
                _button.interactable = true;
                ChangeIconById.Change("Active", _icon.gameObject);
                _icon.color = Color.white;
                _processingIndicator.SetActive(false);
                break;
            case State.Processing:
                _button.interactable = false;
                _icon.color = _disabledIcon;
                _processingIndicator.SetActive(true);
                break;
            case State.Broken:
                _button.interactable = false;
                _icon.color = _disabledIcon;
                _broken.SetActive(true);
                _processingIndicator.SetActive(true);
                break;
        }
    }

    private IEnumerator ActiveCooldown(float duration)
    {
        // Realtime wait, so the delay is not scaled by Time.timeScale.
        yield return new WaitForSecondsRealtime(duration);

        // Cleared first so the field again means that no timer is pending.
        _activeCooldownCoroutine = null;

        SwitchState();
        // The ready sound uses the same threshold as the timer text, so short cooldowns finish
        // silently.
        if (duration >= _minTimeToShowTimer)
        {
            MailMessenger.AddMessageToInbox(new PlaySoundMailMessage(BattleSoundType.AbilityIsReady));
        }
        _text.Hide();
    }
}
