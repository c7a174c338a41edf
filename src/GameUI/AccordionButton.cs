/*
 * Toggle-backed accordion header that reports its changes to its owner through OnToggle, together
 * with its ButtonId. OnToggleValueChanged caches isOn, shows the arrow only while the header is
 * closed, notifies the listener, and plays a click sound only when opening. SetState and
 * SetBlockState only change the Toggle's value and interactivity.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    [RequireComponent(typeof(Toggle))]
    public class AccordionButton : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _arrow;
        /// <summary>
        /// Assigned at runtime from the owning accordion's list order, so it is not serialized.
        /// </summary>
        [System.NonSerialized]
        public int ButtonId;
        public Toggle toggleComponent;
        public System.Action<int, bool> OnToggle;
        private bool _state;
        [SerializeField]
        private UISounds _soundOnClick;
        [SerializeField]
        public PlayerList.FillingStrategy fillingStrategy = PlayerList.FillingStrategy.None;

        public void OnToggleValueChanged()
        {
            _state = toggleComponent.isOn;
            ShowHideArrow(!_state);
            if (OnToggle != null)
            {
                OnToggle(ButtonId, _state);
            }
            if (_state)
            {
                PlaySound();
            }
        }

        public void SetState(bool state)
        {
            toggleComponent.isOn = state;
        }

        public void SetBlockState(bool state)
        {
            toggleComponent.interactable = state;
        }

        private void ShowHideArrow(bool show)
        {
            _arrow.gameObject.SetActive(show);
        }

        private void PlaySound()
        {
            // The sound is skipped when no sound controller instance exists.
            if (UISoundsController.instance != null)
            {
                UISoundsController.instance.PlaySound(_soundOnClick);
            }
        }
    }
}
