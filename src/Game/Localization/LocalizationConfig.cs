/*
 * ScriptableObject asset with a default language, a languages path and a force language.
 * Localization.Initialize loads it from Resources and reads its defaultLanguage and forceLanguage;
 * only forceLanguage can be changed at runtime.
 */
using UnityEngine;


namespace Game.Localization
{
	public class LocalizationConfig : ScriptableObject
    {
        [SerializeField]
        private string _defaultLanguage;
        
        [SerializeField]
        private string _languagesPath;

        [SerializeField]
        private string _forceLanguage;


        public string defaultLanguage {
            get { return _defaultLanguage; }
        }

        public string languagesPath {
            get { return _languagesPath; }
        }

        public string forceLanguage
        {
            get { return _forceLanguage; }
            set { _forceLanguage = value; }
        }
    }
}
