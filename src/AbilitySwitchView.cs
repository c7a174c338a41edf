/*
 * Variant of AbilityView for abilities toggled on and off. It repeats the base state switch, with
 * one difference: Processing shows the reloading panel rather than the processing indicator. It
 * also posts no ready sound.
 */
using UnityEngine.UI;
using Game.Mail;

public class AbilitySwitchView : AbilityView
{
    protected override void SwitchState()
    {
        switch (_state)
        {
            case State.Inactive:
                _button.interactable = true;
                // The icon sprite is swapped only for Inactive and Active. Reloading, Processing
                // and Broken only tint the existing icon.
                ChangeIconById.Change("Inactive", _icon.gameObject);
                _icon.color = UnityEngine.Color.white;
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
                _icon.color = UnityEngine.Color.white;
                _processingIndicator.SetActive(false);
                _reloadingPanel.SetActive(false);
                break;

            // Unlike the base view, a timed SetState to Active, which displays Processing, shows
            // the progress panel here.
            case State.Processing:
                _button.interactable = false;
                _icon.color = _disabledIcon;
                _processingIndicator.SetActive(false);
                _reloadingPanel.SetActive(true);
                break;
            case State.Broken:
                _button.interactable = false;
                _icon.color = _disabledIcon;
                // Only this branch touches _broken. Other states leave it as they find it.
                _broken.SetActive(true);
                _processingIndicator.SetActive(false);
                _reloadingPanel.SetActive(false);
                break;
            default:
                break;
        }

        _text.SetTextAndStopCountdown(string.Empty);
    }

    /// <summary>
    /// The empty override means that finishing a countdown never posts the ready sound for this
    /// view.
    /// </summary>
    protected override void SendPlaySoundMessage()
    {

    }
}
