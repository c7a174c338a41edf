/*
 * Flips the assigned Toggle, which raises its onValueChanged just like a user click; nothing
 * happens when no Toggle is assigned.
 */
namespace UI.Utils
{
    using UnityEngine;
    using UnityEngine.UI;

    public class PokeToggleButton : MonoBehaviour
    {
        [SerializeField]
        private Toggle _toggleButton;

        public void Toggle()
        {
            if (_toggleButton != null)
            {
                _toggleButton.isOn = !_toggleButton.isOn;
            }
        }
    }
}
