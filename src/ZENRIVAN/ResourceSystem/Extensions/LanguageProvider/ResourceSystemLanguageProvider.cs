/*
 * Supplies localization data from a downloadable manifest that lists the languages and where each
 * language table is fetched. Initialize loads the manifest through the external resource provider,
 * or reuses the current one when the content hash matches. It then indexes the manifest's
 * languages by a lower-cased, trimmed key and moves each language's download URL onto the
 * manifest's scheme, host and port. LoadLocalization needs a successful Initialize first. It
 * resolves a key through that index, loads the table, and on error can retry with a cached older
 * version. It returns the table tagged with the LanguageInfo it was actually loaded with.
 */
using System;
using System.Collections.Generic;
using ZENRIVAN.Common.Localization;
using ZENRIVAN.Common.Responses;
using ZENRIVAN.Common.Responses.Extensions;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.DefaultImplementations;
using ZENRIVAN.ResourceSystem.Infrastructure;
using ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider;
using ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider.Infrastructure;

namespace ZENRIVAN.ResourceSystem.Extensions.LanguageProvider
{
    /// <summary>
    /// All loading goes through one ExternalResourceProvider, taken from the resource system at
    /// construction.
    /// </summary>
    public class ResourceSystemLanguageProvider : ILanguageProvider
    {
        #region fields
        private readonly ExternalResourceProvider _externalResourceProvider;

        /// <summary>
        /// Maps normalized keys (lower-case, trimmed) to language names as written in the manifest;
        /// for example, a manifest name 'En' is stored under 'en', so ' EN ' from a caller finds
        /// it.
        /// </summary>
        private readonly Dictionary<string, string> _languageKeys;

        /// <summary>
        /// Holds the manifest's language names in their original spelling; GetSupportedLanguages
        /// returns this set directly.
        /// </summary>
        private readonly HashSet<string> _supportedLanguages;
        #endregion


        #region constructors

        public ResourceSystemLanguageProvider(ResourceSystem resourceSystem,
            IResourceCreator manifestCreator,
            IResourceCreator localizationTableCreator, bool tryLoadOldVersionOnError = false, LoadMode loadMode = LoadMode.Default)
        {
            if (resourceSystem == null)
            {
                throw new ArgumentNullException("resourceSystem");
            }

            // The manifest and table creators are registered on this provider by resource type.
            _externalResourceProvider = resourceSystem.GetResourceProvider<ExternalResourceProvider>();
            _languageKeys = new Dictionary<string, string>();
            _supportedLanguages = new HashSet<string>();

            _externalResourceProvider.SetResourceCreator<LocalizationManifest>(manifestCreator);
            _externalResourceProvider.SetResourceCreator<LocalizationTable>(localizationTableCreator);

            TryToLoadOldVersionOnError = tryLoadOldVersionOnError;
            LoadMode = loadMode;
        }
        #endregion


        #region properties

        public bool IsInitialized { get; private set; }

        public LoadMode LoadMode { get; set; }

        public bool TryToLoadOldVersionOnError { get; set; }

        public LocalizationManifest LocalizationManifest { get; private set; }

        public CustomLoadableContent LocalizationManifestContent { get; private set; }
        #endregion


        #region publicMethods

        public void Initialize(string localizationManifestUrl, Action<SimpleResponse> onResponse)
        {
            // Builds the manifest content from the URL with the static helper and continues in the
            // content overload.
            var localizationManifestContent = LocalizationManifest.GetLocalizationManifestContent(localizationManifestUrl);
            Initialize(localizationManifestContent, onResponse);
        }

        public void Initialize(CustomLoadableContent localizationManifestContent, Action<SimpleResponse> onResponse)
        {
            // Null content clears all state and reports through the callback with no error.
            if (localizationManifestContent == null)
            {
                Reset();
                onResponse.Call();
                return;
            }

            // Shared by the reuse path and the download path: it stores the manifest and its
            // content, rebuilds the language index, and only then marks the provider initialized.
            Action<LocalizationManifest> onManifestLoad = delegate(LocalizationManifest manifest)
            {
                LocalizationManifest = manifest;
                LocalizationManifestContent = localizationManifestContent;
                InitializeManifest();
                IsInitialized = true;

                onResponse.Call();
            };

            if (IsInitialized)
            {
                // An unchanged content hash skips the download and reuses the current manifest,
                // but the language index is still rebuilt.
                if (LocalizationManifestContent.HashCode == localizationManifestContent.HashCode)
                {
                    onManifestLoad(LocalizationManifest);
                    return;
                }
            }

            _externalResourceProvider.LoadExternal(localizationManifestContent, delegate(ObjectResponse<LocalizationManifest> loadManifestResponse)
            {
                if (loadManifestResponse.HasErrors)
                {
                    // On failure, the previous manifest and IsInitialized are left unchanged.
                    onResponse.Call(loadManifestResponse.Error);
                    return;
                }

                onManifestLoad(loadManifestResponse.Object);
            }, null, RequestPriority.Critical, LoadMode);
        }


        public void LoadLocalization(string languageKey, Action<ObjectResponse<LocalizationTable>> onResponse)
        {
            // Reported through the callback, not thrown.
            if (!IsInitialized)
            {
                onResponse.Call(new Exception("Language provider is not initialized"));
                return;
            }

            // Normalized the same way as keys in _languageKeys; a null key throws
            // NullReferenceException here.
            var key = languageKey.ToLower().Trim();
            string realLanguageKey;
            LanguageInfo language;
            // Both lookups must succeed: the normalized key must be indexed, and the manifest must
            // hold the original name.
            if (!_languageKeys.TryGetValue(key, out realLanguageKey) || !LocalizationManifest.TryGetValue(realLanguageKey, out language))
            {
                onResponse.Call(new Exception(
                    string.Format("Language with key '{0}' doesn't exist in language manifest", languageKey)));
                return;
            }

            // Wraps a successful table with the LanguageInfo that was actually loaded, which
            // differs from the manifest entry when the old-version retry ran.
            Action<ObjectResponse<LocalizationTable>, LanguageInfo> onLanguageResponse =
                delegate(ObjectResponse<LocalizationTable> response, LanguageInfo loadedLanguageInfo)
                {
                    if (response.HasErrors)
                    {
                        onResponse(response);
                        return;
                    }

                    var table = response.Object;

                    var resultTable = new ResourceSystemLocalizationTable(table, loadedLanguageInfo);
                    onResponse.Call(resultTable);
                };

            _externalResourceProvider.LoadExternal(language, delegate(ObjectResponse<LocalizationTable> response)
            {
                // On error, and only if enabled, retries with a new entry built from the same
                // language and download URL but an empty last argument, provided the provider
                // reports that entry as cached.
                if (response.HasErrors && TryToLoadOldVersionOnError)
                {
                    var oldVersionLanguageInfo = new LanguageInfo(language.Language, language.DownloadUrl, string.Empty);
                    if (_externalResourceProvider.IsInCache(oldVersionLanguageInfo))
                    {
                        // When the cache is a FileCache, the hash of its cached version is copied
                        // onto the retry entry before loading.
                        var fileCache = _externalResourceProvider.FileCache as FileCache;
                        if (fileCache != null)
                        {
                            var fileInfo = _externalResourceProvider.FileCacheFileInfoProvider.GetFileInfo(oldVersionLanguageInfo);
                            var cachedInfo = fileCache.GetCachedVersion(fileInfo);
                            if (cachedInfo != null)
                            {
                                oldVersionLanguageInfo.HashCode = cachedInfo.HashCode;
                            }
                        }
                        _externalResourceProvider.LoadExternal(oldVersionLanguageInfo, delegate(ObjectResponse<LocalizationTable> oldResponse)
                        {
                            onLanguageResponse(oldResponse, oldVersionLanguageInfo);
                        }, null, RequestPriority.Critical, LoadMode);
                        // The retry's result, success or not, is the final answer; the original
                        // error is dropped.
                        return;
                    }
                }

                // Reached on success, when retries are off, or when no cached entry exists.
                onLanguageResponse(response, language);
            }, null, RequestPriority.Critical, LoadMode);
        }


        public HashSet<string> GetSupportedLanguages()
        {
            // Returns the live set, which InitializeManifest clears and refills.
            return _supportedLanguages;
        }

        public bool IsSupportedLanguage(string languageKey)
        {
            if (string.IsNullOrEmpty(languageKey))
            {
                // Null or empty keys throw rather than returning false.
                throw new ArgumentNullException("languageKey");
            }
            languageKey = languageKey.ToLower().Trim();

            return _languageKeys.ContainsKey(languageKey);
        }

        public void Reset()
        {
            IsInitialized = false;
            _languageKeys.Clear();
            LocalizationManifest = null;
            LocalizationManifestContent = null;
        }
        #endregion


        #region privateMethods

        private void InitializeManifest(string host = null)
        {
            _languageKeys.Clear();
            _supportedLanguages.Clear();

            // With no host given, the manifest's own download URL supplies scheme, host and port;
            // the only caller passes none.
            host = string.IsNullOrEmpty(host) ? LocalizationManifestContent.DownloadUrl : host;

            UriBuilder hostBuilder = null;
            if (!string.IsNullOrEmpty(host))
            {
                try
                {
                    var uri = new Uri(host);
                    // Port -1 makes UriBuilder omit the port, so a default port is not written
                    // into the URLs.
                    hostBuilder = new UriBuilder(uri.Scheme, uri.Host, uri.IsDefaultPort ? -1 : uri.Port);
                }
                catch (Exception e)
                {
                    // An unparsable host is logged, and the language URLs are left unchanged.
                    UnityEngine.Debug.LogException(e);
                }
            }

            foreach (var language in LocalizationManifest.Values)
            {
                if (hostBuilder != null && !string.IsNullOrEmpty(language.DownloadUrl))
                {
                    try
                    {
                        // Keeps each language's path and query but moves them onto the manifest's
                        // host; for example, '/lang/en.txt?v=2' gets path '/lang/en.txt' and query
                        // 'v=2'. A relative URL is read from its original string.
                        var uri = new Uri(language.DownloadUrl, UriKind.RelativeOrAbsolute);
                        var pathAndQuery = uri.IsAbsoluteUri ? uri.PathAndQuery : uri.OriginalString;
                        var queryIndex = pathAndQuery.IndexOf('?');
                        // Path and Query are both set on every pass, so nothing carries over
                        // between languages in the reused builder.
                        hostBuilder.Path = queryIndex < 0 ? pathAndQuery : pathAndQuery.Substring(0, queryIndex);
                        hostBuilder.Query = queryIndex < 0 ? string.Empty : pathAndQuery.Substring(queryIndex + 1);
                        // Rewrites the manifest entry in place, so the stored manifest now holds
                        // the rewritten URL.
                        language.DownloadUrl = hostBuilder.ToString();
                    }
                    catch (Exception e)
                    {
                        UnityEngine.Debug.LogException(e);
                    }
                }

                var key = language.Language;
                // Dictionary.Add throws on a duplicate, so two names that differ only by case or
                // surrounding spaces end indexing with an exception before IsInitialized is set.
                _languageKeys.Add(key.ToLower().Trim(), key);
                _supportedLanguages.Add(key);
            }
        }
        #endregion
    }
}
