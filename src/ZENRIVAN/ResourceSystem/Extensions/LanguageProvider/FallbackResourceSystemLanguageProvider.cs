/*
 * Serves localization from a main provider and falls back to a default provider built from the
 * same resource system and creators. Initialize brings up the default provider first and starts
 * the main one only inside that callback, merging both results into one response. Loads and
 * language queries prefer the main provider once it reports itself initialized. A failed main load
 * falls back to the default provider when that provider lists the language, and raises
 * MainProviderErrorOccured.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZENRIVAN.Common.Localization;
using ZENRIVAN.Common.Responses;
using ZENRIVAN.Common.Responses.Extensions;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider.Infrastructure;

namespace ZENRIVAN.ResourceSystem.Extensions.LanguageProvider
{
    public class FallbackResourceSystemLanguageProvider : ILanguageProvider
    {
        /// <summary>
        /// Raised only when a main-provider failure is handed over to the default provider, with
        /// the language key and the main error as arguments.
        /// </summary>
        public event Action<string, Exception> MainProviderErrorOccured;

        public ResourceSystemLanguageProvider DefaultLanguageProvider { get; private set; }

        public ResourceSystemLanguageProvider MainLanguageProvider { get; private set; }

        public FallbackResourceSystemLanguageProvider(ResourceSystem resourceSystem, IResourceCreator manifestCreator, IResourceCreator localizationTableCreator)
        {
            MainLanguageProvider = new ResourceSystemLanguageProvider(resourceSystem, manifestCreator, localizationTableCreator);
            DefaultLanguageProvider = new ResourceSystemLanguageProvider(resourceSystem, manifestCreator, localizationTableCreator);
        }

        /// <summary>
        /// The default provider's result is held until the main one finishes, so onResponse fires
        /// once, after both. Errors from each provider are gathered, one per line, into a single
        /// exception; success requires both to be clean.
        /// </summary>
        public void Initialize(CustomLoadableContent defaultLocalizationManifestContent, CustomLoadableContent mainLocalizationManifestContent, LoadMode mainProviderLoadMode, Action<SimpleResponse> onResponse)
        {
            DefaultLanguageProvider.Initialize(defaultLocalizationManifestContent, defaultProviderInitializationResponse =>
            {
                MainLanguageProvider.LoadMode = mainProviderLoadMode;
                MainLanguageProvider.Initialize(mainLocalizationManifestContent, mainProviderInitializationResponse =>
                {
                    var errorsMessages = new StringBuilder();

                    if (mainProviderInitializationResponse.HasErrors)
                    {
                        // The main content failed, so main is initialized again with null content,
                        // and the response of this second call is ignored.
                        MainLanguageProvider.Initialize((CustomLoadableContent)null, response => { });

                        var errorMessage = $"Main provider initialization error. Main language provider reseted. Error : {mainProviderInitializationResponse.Error}";
                        errorsMessages.AppendLine(errorMessage);
                    }

                    if (defaultProviderInitializationResponse.HasErrors)
                    {
                        var errorMessage = $"Default provider initialization error: {defaultProviderInitializationResponse.Error}";
                        errorsMessages.AppendLine(errorMessage);
                    }

                    if (errorsMessages.Length > 0)
                    {
                        onResponse.Call(new Exception(errorsMessages.ToString()));
                    }
                    else
                    {
                        onResponse.Call();
                    }
                });
            });
        }

        public void LoadLocalization(string languageKey, Action<ObjectResponse<LocalizationTable>> onResponse)
        {
            if (MainLanguageProvider.IsInitialized)
            {
                MainLanguageProvider.LoadLocalization(languageKey, mainProviderResponse =>
                {
                    // A failing main result is passed through when the default provider does not
                    // list the language. For example, if main fails for fr and default lacks fr,
                    // the caller gets main's error; if default lists fr, the event fires and
                    // default answers instead.
                    if (mainProviderResponse.Success || !DefaultLanguageProvider.IsSupportedLanguage(languageKey))
                    {
                        onResponse(mainProviderResponse);
                    }
                    else
                    {
                        OnMainProviderErrorOccured(languageKey, mainProviderResponse.Error);
                        DefaultLanguageProvider.LoadLocalization(languageKey, onResponse);
                    }
                });
            }
            else
            {
                DefaultLanguageProvider.LoadLocalization(languageKey, onResponse);
            }
        }

        public HashSet<string> GetSupportedLanguages()
        {
            // Once main is initialized, only its list is reported, even though LoadLocalization
            // can still serve a language from the default provider after a main failure.
            return GetLanguageProvider().GetSupportedLanguages();
        }

        public bool IsSupportedLanguage(string languageKey)
        {
            return GetLanguageProvider().IsSupportedLanguage(languageKey);
        }

        private ResourceSystemLanguageProvider GetLanguageProvider()
        {
            return MainLanguageProvider.IsInitialized ? MainLanguageProvider : DefaultLanguageProvider;
        }

        protected virtual void OnMainProviderErrorOccured(string language, Exception exception)
        {
            MainProviderErrorOccured?.Invoke(language, exception);
        }
    }
}
