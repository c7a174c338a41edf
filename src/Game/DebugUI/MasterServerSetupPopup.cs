/*
 * Holds references to a debug popup's address and port input fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.DebugUI
{
    public class MasterServerSetupPopup : MonoBehaviour
    {
        [SerializeField]
        private InputField _addressField;
        [SerializeField]
        private InputField _portField;
    }
}
