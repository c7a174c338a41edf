/*
 * Plays a configured UI sound when the Button or Toggle on the same GameObject is used. Awake
 * subscribes to the Button's onClick if there is one, otherwise to the Toggle's onValueChanged,
 * and disables itself if neither exists. OnDestroy removes whichever listener was added. Sounds go
 * through the UISoundsController instance and are skipped when it is null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class SoundOnButtonClick : MonoBehaviour
    {
        public UISounds soundToPlay = UISounds.Noop;

        private Button _thisButton;
        private Toggle _thisToggle;

        private void Awake()
        {
            _thisButton = GetComponent<Button>();
            _thisToggle = GetComponent<Toggle>();
            // When both a Button and a Toggle are present, only the Button is subscribed.
            if (_thisButton != null)
            {
                _thisButton.onClick.AddListener(OnButtonClick);
            }
            else if (_thisToggle != null)
            {
                _thisToggle.onValueChanged.AddListener(OnToggleClick);
            }
            else
            {
                // Only the enabled flag changes; the component stays attached.
                enabled = false;
            }
        }

        private void OnDestroy()
        {
            if (_thisButton != null)
            {
                _thisButton.onClick.RemoveListener(OnButtonClick);
            }
            // Both are checked because either may hold the listener; with a Button present, the
            // Toggle never got one and the removal finds nothing.
            if (_thisToggle != null)
            {
                _thisToggle.onValueChanged.RemoveListener(OnToggleClick);
            }
            _thisButton = null;
        }

        private void OnButtonClick()
        {
            if (UISoundsController.instance != null)
            {
                UISoundsController.instance.PlaySound(soundToPlay);
            }
        }

        /// <summary>
        /// Fires on every isOn change, both on and off, so the sound plays on each switch whatever
        /// value is.
        /// </summary>
        private void OnToggleClick(bool value)
        {
            if (UISoundsController.instance != null)
            {
                UISoundsController.instance.PlaySound(soundToPlay);
            }
        }
    }
}
