/*
 * Holds one process-wide resource system and its read-write file cache, built by
 * InitResourceSystem. The objects are created on the calling thread. The file cache is then
 * initialized on a new thread, which marks initialization done and runs the callbacks. A lock
 * around the flags lets concurrent callers join a running initialization instead of starting
 * another.
 */
using System.Threading;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.DefaultImplementations;
using ZENRIVAN.ResourceSystem.Extensions.LanguageProvider;
using ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider;
using ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider.Infrastructure;
using ZENRIVAN.ResourceSystem.ResourceProviders.ManifestResourceProvider.Infrastructure;
using UnityEngine;

namespace ZENRIVAN.ResourceSystem.Implementation
{
    public class RSHelper
    {
        public static ResourceSystem ResourceSystem { get; private set; }

        public static ReadWriteFileCache FileCache { get; private set; }

        public static bool IsInitialized { get; private set; }

        private static readonly object InitLock = new object();
        private static bool _isInitializing;
        /// <summary>
        /// Callbacks from calls that arrived during initialization; invoked once, after the
        /// starting caller's callback, and then cleared.
        /// </summary>
        private static System.Action _pendingCallbacks;

        /// <summary>
        /// Unless forced, a call after initialization completes immediately without rebuilding anything;
        /// calls made while initialization runs complete when it finishes.
        /// </summary>
        public static void InitResourceSystem(System.Action onComplete, bool forceReinitialize = false)
        {
            bool startInit;
            // Example: A starts initialization, B arrives before the thread finishes and is
            // queued, and C arrives afterwards and completes at once unless forced.
            lock (InitLock)
            {
                if (_isInitializing)
                {
                    _pendingCallbacks += onComplete;
                    return;
                }
                startInit = !IsInitialized || forceReinitialize;
                if (startInit)
                {
                    _isInitializing = true;
                    IsInitialized = false;
                }
            }
            if (!startInit)
            {
                // Runs synchronously on the caller's thread.
                onComplete.Invoke();
                return;
            }
            
            var fileLoader = new RemoteFileLoader(10, 5, 10 * 1000);            
            var fileInfoProvider = new FileCacheFileInfoProvider();
            // Factory the read-write cache uses to build each FileCache; only ReadWrite instances
            // get the Base64 converters.
            var initFileCacheInstanceFunc = new ReadWriteFileCache.InitFileCacheInstance<FileCache>(delegate(
                string folder, FileCache.FileCacheMode mode,
                UnityEngine.ThreadPriority priority)
            {
                var fileCache = new FileCache(folder, priority, mode);
                if (mode == DefaultImplementations.FileCache.FileCacheMode.ReadWrite)
                {
                    SetupFileCacheConverters(fileCache, fileInfoProvider);
                }


                return fileCache;
            });
            // Uses Unity's streaming-assets and persistent-data folders. ResourceSystem and
            // FileCache are replaced here, before the cache is initialized, and this also happens
            // on a forced reinitialize.
            FileCache = new ReadWriteFileCache(Application.streamingAssetsPath,
                Application.persistentDataPath, initFileCacheInstanceFunc, UnityEngine.ThreadPriority.Normal);
            var externalProvider = new ExternalResourceProvider(fileLoader, FileCache,
                fileInfoProvider);

            ResourceSystem = new ResourceSystem(20);
            ResourceSystem.Bind(externalProvider);

            // Cache initialization runs on a new thread, so onComplete and the queued callbacks
            // run there, not on Unity's main thread.
            new Thread(delegate()
            {
                FileCache.Initialize(true);

                System.Action pending;
                lock (InitLock)
                {
                    // Flags change under the lock, so a caller arriving now either has already
                    // been queued into pending or sees IsInitialized and returns at once.
                    IsInitialized = true;
                    _isInitializing = false;
                    pending = _pendingCallbacks;
                    _pendingCallbacks = null;
                }

                onComplete.Invoke();
                if (pending != null)
                {
                    pending.Invoke();
                }
            }).Start();            
        }

        public static TResourceProvider GetProvider<TResourceProvider>() where TResourceProvider : Infrastructure.ResourceProvider
        {
            // ResourceSystem is assigned synchronously inside InitResourceSystem, so this works
            // before the background cache initialization finishes; before the first call,
            // ResourceSystem is null.
            return ResourceSystem.GetResourceProvider<TResourceProvider>();
        }

        private static void SetupFileCacheConverters(FileCache fileCache, IFileCacheFileInfoProvider fileInfoProvider)
        {
            // The file info for each of three content kinds, built from contents with empty
            // fields, gives the path under which the shared Base64 converter is registered.
            var languageFileInfo = fileInfoProvider.GetFileInfo(new LanguageInfo(string.Empty, string.Empty, string.Empty));
            var localizationManifestFileInfo =
                fileInfoProvider.GetFileInfo(LocalizationManifest.GetLocalizationManifestContent(string.Empty));

            var manifestFileInfo = fileInfoProvider.GetFileInfo(new ResourceSystemManifestContent(string.Empty, string.Empty));

            var fileConvertor = new ZENRIVAN.ResourceSystem.DefaultImplementations.Base64FileConverter();
            fileCache.ConverterController.SetConvertor(languageFileInfo.Path, fileConvertor);
            fileCache.ConverterController.SetConvertor(localizationManifestFileInfo.Path, fileConvertor);
            fileCache.ConverterController.SetConvertor(manifestFileInfo.Path, fileConvertor);
        }
    }
}
