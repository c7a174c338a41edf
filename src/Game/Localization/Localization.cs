/*
 * Static front for localization. The static constructor builds a fallback language provider, which
 * reads a JSON manifest and POEditor language files, and a LocalizationProvider that returns a
 * missing key unchanged. Initialize chooses a language, initializes the language provider from a
 * cached and an external manifest, falls back to the default language when the chosen one is
 * unsupported, and then initializes LocalizationProvider. SetLanguage and SetLanguageByFbLocale
 * switch languages later, and each language change rebuilds LanguageCultureInfo. The shortcut
 * methods pass lookups straight to LocalizationProvider.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ZENRIVAN.Common.Localization;
using ZENRIVAN.Common.Responses;
using ZENRIVAN.Common.Responses.Extensions;
using ZENRIVAN.ResourceSystem;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.DefaultImplementations;
using ZENRIVAN.ResourceSystem.Extensions.LanguageProvider;
using ZENRIVAN.ResourceSystem.Extensions.LanguageProvider.Implementations;
using ZENRIVAN.ResourceSystem.Implementation;
using ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider;
using Debug = UnityEngine.Debug;
using Game.Diagnostics;
using UnityEngine;

namespace Game.Localization
{
    public static class Localization
    {
        /// <summary>
        /// PlayerPrefs key that Initialize reads for the saved language, but only when a
        /// LocalizationConfig asset exists and its forceLanguage is empty.
        /// </summary>
        public const string PrefsKeyForceLanguage = "forceLanguage";

        /// <summary>
        /// Used when no config asset is found, for English and unmapped system languages, and for
        /// Arabic locales in SetLanguageByFbLocale.
        /// </summary>
        private const string DefaultLanguage = "en";
        private const string DefaultLocalizationConfigPath = "LocalizationConfig";

        private static readonly FallbackResourceSystemLanguageProvider LanguageProvider;
        private static readonly LocalizationProvider LocalizationProvider;

        /// <summary>
        /// Written only through ForceLanguage, which ignores null and empty values, so once set it
        /// cannot be cleared through the property.
        /// </summary>
        private static string _forceLanguage;

        static Localization()
        {
            var jsonSettings = new Newtonsoft.Json.JsonSerializerSettings();
            var manifestLoadableContentCreator =
                new JSONResourceCreator<LocalizationManifest>(jsonSettings);

            var languagesCreator = new POEditorLocalizationCreator();

            LanguageProvider =
                new FallbackResourceSystemLanguageProvider(RSHelper.ResourceSystem, manifestLoadableContentCreator,
                    languagesCreator);
            LanguageProvider.DefaultLanguageProvider.LoadMode = LoadMode.NoCached;
            LanguageProvider.MainLanguageProvider.LoadMode = LoadMode.NoCached;
            LanguageProvider.MainLanguageProvider.TryToLoadOldVersionOnError = true;

            LocalizationProvider = new LocalizationProvider(LanguageProvider);
            // Every language change rebuilds LanguageCultureInfo from the new Language and gathers
            // version details for the default and main tables.
            LocalizationProvider.LanguageChanged += language =>
            {
                InitializeCultureInfo();
                DebugLanguageVersions();
            };

            LanguageProvider.MainProviderErrorOccured += (language, exception) =>
            {
            };

            // A lookup for a key with no entry returns the key string itself, not null.
            LocalizationProvider.MissedLocalizationKeyHandler = key => key;

            // Runs before any language is chosen; if the current Language cannot produce a
            // culture, the catch in InitializeCultureInfo falls back to the device UI culture.
            InitializeCultureInfo();
        }

        public static string Language
        {
            get { return LocalizationProvider.Language; }
        }

        /// <summary>
        /// Set from Language by InitializeCultureInfo, or from the parsed locale by
        /// SetLanguageByFbLocale.
        /// </summary>
        public static CultureInfo LanguageCultureInfo { get; private set; }
        public static CultureInfo InvariantCultureInfo => CultureInfo.InvariantCulture;

        /// <summary>
        /// Becomes true only after LocalizationProvider initializes without errors, and nothing
        /// here sets it back to false.
        /// </summary>
        public static bool IsInitialized { get; private set; }

        public static string ForceLanguage
        {
            get { return _forceLanguage; }
            set
            {
                // Null or empty input is ignored, so the previous value stays.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                _forceLanguage = value;
            }
        }

        /// <summary>
        /// Language priority: the config's forceLanguage, then the saved PlayerPrefs value, then
        /// ForceLanguage, then the device language. After a successful run, later calls only invoke
        /// the callback, unless forceReinitialize is set.
        /// A failure is written to the log unless silent.
        /// </summary>
        public static void Initialize(CustomLoadableContent externalLocalizationsManifestContent, LoadMode externalLocalizationsLoadMode, Action<SimpleResponse> response, string localizationConfigPath = DefaultLocalizationConfigPath, bool forceReinitialize = false, bool silent = false)
        {
            // Once initialized, the callback is invoked immediately and nothing is reloaded.
            if (IsInitialized && !forceReinitialize)
            {
                response.Call();
                return;
            }

            var defaultLanguage = DefaultLanguage;
            string language = null;

            // The config asset is optional. Without it the default stays "en" and PlayerPrefs is
            // not consulted; with it, the config's defaultLanguage is used as it stands.
            var localizationConfig = Resources.Load<LocalizationConfig>(localizationConfigPath);
            if (localizationConfig != null)
            {
                defaultLanguage = localizationConfig.defaultLanguage;
                language = !string.IsNullOrEmpty(localizationConfig.forceLanguage) ? localizationConfig.forceLanguage : PlayerPrefs.GetString(PrefsKeyForceLanguage);
            }

            // Worked cases: config forceLanguage empty and PlayerPrefs holding "de" gives "de"; no
            // config but ForceLanguage "fr" gives "fr"; nothing set on a Japanese device gives
            // "ja" from GetLanguageTag.
            if (string.IsNullOrEmpty(language) && !string.IsNullOrEmpty(ForceLanguage))
            {
                language = ForceLanguage;
            }

            if (string.IsNullOrEmpty(language))
            {
                language = GetLanguageTag();
            }

            // Null when the read cache holds no version of the localization manifest.
            var cachedLocalizationManifestContent = GetCachedLocalizationManifestContent(RSHelper.FileCache.ReadFileCache);

            LanguageProvider.Initialize(cachedLocalizationManifestContent, externalLocalizationsManifestContent, externalLocalizationsLoadMode, languageProviderInitializeResponse =>
            {
                // Support is checked only after the language provider has loaded its manifests; an
                // unsupported choice such as "xx" becomes the default language.
                if (!LanguageProvider.IsSupportedLanguage(language))
                {
                    language = defaultLanguage;
                }

                LocalizationProvider.Initialize(language, defaultLanguage, localizationsProviderInitializeResponse =>
                {
                    // On failure the error is logged unless silent and handed to the callback.
                    // IsInitialized stays false, so a later call runs the whole sequence again.
                    if (localizationsProviderInitializeResponse.HasErrors)
                    {
                        if (!silent)
                        {
                            Debug.LogError(string.Format("Localization is not initialized: {0}", localizationsProviderInitializeResponse.Error.Message));
                        }
                        response.Call(localizationsProviderInitializeResponse.Error);
                        return;
                    }

                    // Set before the callback, so code in the callback already sees the
                    // initialized state.
                    IsInitialized = true;
                    response.Call();
                });
            });
            
        }

        public static void SetLanguage(string language, Action<SimpleResponse> onResponse)
        {
            // Ordinal, case-sensitive comparison: "de" against a current "de" returns at once,
            // while "DE" is passed on to the provider.
            if (language == Language)
            {
                onResponse.Call();
                return;
            }

            LocalizationProvider.SetLanguage(language, response =>
            {
                if (response.HasErrors)
                {
                    // After a failed switch the provider is given a null language and that result
                    // is ignored; the caller still receives the original failing response.
                    LocalizationProvider.SetLanguage(null, simpleResponse => { });
                }

                onResponse(response);
            });
        }
        
        public static void SetLanguageByFbLocale(string locale, Action<SimpleResponse> onResponse)
        {
            CultureInfo culture = null;
            try {
                // Turns an underscore locale such as "en_US" into "en-US". If that fails, only the
                // part before the first underscore ("en") is tried, and then the device UI
                // culture. A null locale throws inside both try blocks and also ends at the UI
                // culture.
                culture = new CultureInfo(locale.Replace('_', '-'), false);
            } catch (Exception)
            {                
            }
            if (culture == null)
            {
                try {
                    culture = new CultureInfo(locale.Split('_')[0], false);
                } catch (Exception)
                {                
                }
            }
            if (culture == null)
            {
                culture = CultureInfo.CurrentUICulture;
            }
            string languageTag = culture.TwoLetterISOLanguageName;
            switch (languageTag)
            {
                case "pt":
                    languageTag = "pt-br";
                    break;
                case "zh":
                    // Traditional Chinese is detected by script or region: "zh-Hant…", "zh-TW",
                    // "zh-HK" and "zh-MO" give "zh-tw", while others such as "zh-CN" or "zh-SG"
                    // give "zh-cn".
                    languageTag = culture.Name.ToUpperInvariant().Contains("HANT")
                        || culture.Name.ToUpperInvariant().EndsWith("-TW")
                        || culture.Name.ToUpperInvariant().EndsWith("-HK")
                        || culture.Name.ToUpperInvariant().EndsWith("-MO")
                        ? "zh-tw"
                        : "zh-cn";
                    break;
                case "ar":
                    // Arabic locales are set to the default language.
                    languageTag = DefaultLanguage;
                    break;
                default:
                    break;
            }
            SetLanguage(languageTag, response =>
            {
                if (response.Success)
                {
                    // On success the culture parsed from the locale, for example zh-TW, is kept.
                    // This includes the case where SetLanguage returned early because the language
                    // was already active.
                    LanguageCultureInfo = culture;
                }
                
                onResponse.Call(response.Error);
            });
        }

        public static bool IsLocalizationText(string key)
        {
            return LocalizationProvider.HasLocalization(key);
        }

        public static HashSet<string> GetSupportedLanguages()
        {
            return LocalizationProvider.GetSupportedLanguages();
        }
        
        /// <summary>
        /// Gets the manifest's file info from the external resource provider and asks the given
        /// cache for its cached version. It returns null when none is cached, otherwise content
        /// named "localizationManifest" that carries the cached hash code; Initialize passes it to
        /// the language provider.
        /// </summary>
        public static CustomLoadableContent GetCachedLocalizationManifestContent(FileCache fileCache)
        {
            var externalResourceProvider = RSHelper.ResourceSystem.GetResourceProvider<ExternalResourceProvider>();
            var fileCacheFileInfoProvider = externalResourceProvider.FileCacheFileInfoProvider;
            var manifestLoadableContent = LocalizationManifest.GetLocalizationManifestContent(string.Empty);
            var localizationManifestFileInfo = fileCacheFileInfoProvider.GetFileInfo(manifestLoadableContent);
            var localizationManifestCachedVersionFileInfo = fileCache.GetCachedVersion(localizationManifestFileInfo);
            if (localizationManifestCachedVersionFileInfo == null)
            {
                return null;
            }

            var cachedManifestContent = new CustomLoadableContent("localizationManifest", string.Empty, localizationManifestCachedVersionFileInfo.HashCode);

            return cachedManifestContent;
        }
        
        #region Shortcuts

        /// <summary>
        /// Localize defaults upperCase to false while GetText defaults it to true, so
        /// "key".Localize() and GetText("key") can differ in letter case.
        /// </summary>
        public static string Localize(this string str, bool upperCase = false)
        {
            return GetText(str, upperCase);
        }

        public static string LocalizeFormat(this string str, params object[] formatParams)
        {
            return GetFormattedText(str, formatParams);
        }

        public static string GetFormattedText(string key, params object[] formatValues)
        {
            return LocalizationProvider.GetFormattedLocalization(key, formatValues);
        }

        public static string GetFormattedText(string key, bool upperCase, params object[] args)
        {
            return LocalizationProvider.GetFormattedLocalization(key, upperCase, args);
        }

        public static string GetText(string key, bool upperCase = true)
        {
            return LocalizationProvider.GetLocalization(key, upperCase);
        }
        #endregion

        private static void InitializeCultureInfo()
        {
            try
            {
                // CreateSpecificCulture turns a neutral tag into a specific culture; a tag it
                // cannot handle throws, and the device UI culture is used instead.
                LanguageCultureInfo = CultureInfo.CreateSpecificCulture(Language);
            }
            catch (Exception exception)
            {
                LanguageCultureInfo = CultureInfo.CurrentUICulture;
            }
        }
        
        /// <summary>
        /// Maps the device language reported by NativeUtils to the tags used for language files.
        /// Chinese and ChineseSimplified both give "zh-cn", Portuguese gives "pt-br", and English
        /// and any unlisted language give the default.
        /// </summary>
        private static string GetLanguageTag()
        {
            switch (NativeUtils.GetApplicationSystemLanguage())
            {
                case SystemLanguage.Afrikaans:
                    return "af";

                case SystemLanguage.Basque:
                    return "eu";

                case SystemLanguage.Belarusian:
                    return "be";

                case SystemLanguage.Bulgarian:
                    return "bg";

                case SystemLanguage.Catalan:
                    return "ca";

                case SystemLanguage.ChineseSimplified:
                    return "zh-cn";

                case SystemLanguage.Chinese:
                    return "zh-cn";

                case SystemLanguage.ChineseTraditional:
                    return "zh-tw";

                case SystemLanguage.Czech:
                    return "cs";

                case SystemLanguage.Danish:
                    return "da";

                case SystemLanguage.Dutch:
                    return "nl";

                case SystemLanguage.English:
                    return DefaultLanguage;

                case SystemLanguage.Estonian:
                    return "et";

                case SystemLanguage.Faroese:
                    return "fo";

                case SystemLanguage.Finnish:
                    return "fi";

                case SystemLanguage.French:
                    return "fr";

                case SystemLanguage.German:
                    return "de";

                case SystemLanguage.Greek:
                    return "el";

                case SystemLanguage.Hebrew:
                    return "he";

                case SystemLanguage.Hungarian:
                    return "hu";

                case SystemLanguage.Icelandic:
                    return "is";

                case SystemLanguage.Indonesian:
                    return "id";

                case SystemLanguage.Italian:
                    return "it";

                case SystemLanguage.Japanese:
                    return "ja";

                case SystemLanguage.Korean:
                    return "ko";

                case SystemLanguage.Latvian:
                    return "lv";

                case SystemLanguage.Lithuanian:
                    return "lt";

                case SystemLanguage.Norwegian:
                    return "no";

                case SystemLanguage.Polish:
                    return "pl";

                case SystemLanguage.Portuguese:
                    return "pt-br";

                case SystemLanguage.Romanian:
                    return "ro";

                case SystemLanguage.Russian:
                    return "ru";

                case SystemLanguage.SerboCroatian:
                    return "sr";

                case SystemLanguage.Slovak:
                    return "sk";

                case SystemLanguage.Slovenian:
                    return "sl";

                case SystemLanguage.Spanish:
                    return "es";

                case SystemLanguage.Swedish:
                    return "sv";

                case SystemLanguage.Thai:
                    return "th";

                case SystemLanguage.Turkish:
                    return "tr";

                case SystemLanguage.Ukrainian:
                    return "ua";

                case SystemLanguage.Vietnamese:
                    return "vi";

                default:
                    return DefaultLanguage;
            }
        }

        /// <summary>
        /// For the default and main tables, builds a line with the language, its hash code and
        /// which file caches hold the file. It also reads the main manifest's download URL once the
        /// main provider is initialized.
        /// </summary>
        private static void DebugLanguageVersions()
        {
            var externalResourceProvider = RSHelper.ResourceSystem.GetResourceProvider<ExternalResourceProvider>();
            var fileCacheFileInfoProvider = externalResourceProvider.FileCacheFileInfoProvider;

            Func<string, LocalizationTable, string> createLanguageDebugInfo = (languageTitle, localizationTable) =>
            {
                var resourceSystemLocalizationTable = localizationTable as ResourceSystemLocalizationTable;
                if (resourceSystemLocalizationTable != null)
                {
                    var languageInfo = resourceSystemLocalizationTable.LanguageInfo;
                    var fileInfo = fileCacheFileInfoProvider.GetFileInfo(languageInfo);
                    // The read cache result is printed as isInInternalCache and the write cache
                    // result as isInExternalCache.
                    var isInTempCache = RSHelper.FileCache.WriteFileCache.Contains(fileInfo);
                    var isInProjectCache = RSHelper.FileCache.ReadFileCache.Contains(fileInfo);
                    return string.Format("{0}: '{1}'; version: '{2}'; isInInternalCache: '{3}'; isInExternalCache: '{4}'", languageTitle,
                        languageInfo.Language, languageInfo.HashCode, isInProjectCache, isInTempCache);
                }

                // Tables that are not ResourceSystemLocalizationTable carry no language info and
                // get a "No information" line.
                return string.Format("No information about {0};", languageTitle);
            };

            var defaultLangInfo = createLanguageDebugInfo("Default Language", LocalizationProvider.DefaultLocalizations);
            var mainLangInfo = createLanguageDebugInfo("Main Language", LocalizationProvider.LanguageLocalizations);

            var urlLocalizationManifest = "null";
            if (LanguageProvider.MainLanguageProvider.IsInitialized)
            {
                urlLocalizationManifest = LanguageProvider.MainLanguageProvider.LocalizationManifestContent.DownloadUrl;
            }
        }
    }
}
