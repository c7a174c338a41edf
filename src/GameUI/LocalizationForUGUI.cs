/*
 * Turns a UI Text's authored content into a localization key and replaces the text with the
 * localized string. Awake caches the Text, asks the overridable GetKey for the key, and localizes;
 * subclasses override GetKey to pick another key. Assigning Key relocalizes at once.
 * UpdateAllLocalizations relocalizes every loaded instance.
 */
using Game.Localization;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
    public class LocalizationForUGUI : MonoBehaviour
    {
        public bool getTextInUpperCase = true;

        private string _key;
        
        private Text _textForLocalization;

        public static void UpdateAllLocalizations()
        {
            // FindObjectsOfTypeAll also returns inactive objects and assets. The hideFlags test
            // uses exact equality, so only those two flag values are skipped, not other
            // combinations.
            LocalizationForUGUI[] localizationObjects = Resources.FindObjectsOfTypeAll<LocalizationForUGUI>();
            int localizationChildCount = localizationObjects.Length;

            for (int i = 0; i < localizationChildCount; ++i)
            {
                LocalizationForUGUI localization = localizationObjects[i];
                if (localization.hideFlags == HideFlags.NotEditable || localization.hideFlags == HideFlags.HideAndDontSave)
                {
                    continue;
                }
                localization.Localize();
            }
        }
        public string Key
        {
            // The getter returns the key, not the displayed text; the setter relocalizes
            // immediately.
            get { return _key; }
            set
            {
                _key = value;
                Localize();
            }
        }

        protected virtual string GetKey()
        {
            // The default key is the text authored on the Text component, read before Localize
            // overwrites it, or an empty string when there is no Text.
            return _textForLocalization == null ? string.Empty : _textForLocalization.text;
        }

        private void Awake()
        {
            // This must run before GetKey, which reads this field.
            _textForLocalization = GetComponent<Text>();
            _key = GetKey();
            Localize();
        }

        private void Localize()
        {
            // Without a Text component, localizing does nothing.
            if (_textForLocalization != null)
            {
                _textForLocalization.text = Localization.GetText(_key, getTextInUpperCase);
            }
        }
    }
}
