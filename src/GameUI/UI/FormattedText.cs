/*
 * Fills the sibling Text component from a serialized format string and caller-supplied arguments,
 * either with string.Format or through Localization.GetFormattedText, as chosen by the serialized
 * mode.
 */
using UnityEngine;
using UnityEngine.UI;
using Game.Localization;

namespace GameUI.UI
{
    public class FormattedText : MonoBehaviour
    {
        private enum Mode
        {
            Format,
            LocalizeFormat,
            LocalizeFormatUppercase
        }

        [SerializeField]
        private string _format;

        [SerializeField] private Mode _mode;

        private Text _text;

        public void Apply(params object[] args)
        {
            // The Text lookup is cached on the first call; without a Text, or with an empty
            // format, the call does nothing.
            _text = _text ?? GetComponent<Text>();

            if (_text == null || string.IsNullOrEmpty(_format))
                return;

            try
            {
                switch (_mode)
                {
                    case Mode.Format: _text.text = string.Format(_format, args); break;
                    // The two localized modes differ only in the boolean passed: false here, true
                    // for LocalizeFormatUppercase.
                    case Mode.LocalizeFormat: _text.text = Localization.GetFormattedText(_format, false, args); break;
                    case Mode.LocalizeFormatUppercase: _text.text = Localization.GetFormattedText(_format, true, args); break;
                }
            }
            catch (System.FormatException ex)
            {
                // A bad format or too few arguments, such as "{0}/{1}" with Apply(3) in Format
                // mode, ends up here and the text keeps its previous value.
                Debug.LogErrorFormat("Formatted text error: {0}", ex);
            }
        }
    }
}
