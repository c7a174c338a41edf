/*
 * File cache that layers a read-only cache over a writable one, both built through a factory
 * supplied by the caller. GetFileCache first tries a single read-write cache on the read folder
 * and falls back to the layered cache only if that factory call throws. In the layered form new
 * files go to the write cache, Contains checks both, and loads and version queries prefer the
 * write cache.
 */
using System;
using ZENRIVAN.ResourceSystem.Common;
using ZENRIVAN.ResourceSystem.Infrastructure;
using UnityEngine;

namespace ZENRIVAN.ResourceSystem.DefaultImplementations
{
    public class ReadWriteFileCache : FileCache
    {
        /// <summary>
        /// Factory used for each inner cache, so the caller chooses the concrete FileCache type.
        /// </summary>
        public delegate TCacheType InitFileCacheInstance<TCacheType>(string cacheFolder, FileCache.FileCacheMode cacheMode, ThreadPriority threadPriority)
            where TCacheType : IFileCache;


        public ReadWriteFileCache(string readCacheFolder, string writeCacheFolder, InitFileCacheInstance<FileCache> initFileCacheInstance, ThreadPriority threadPriority = ThreadPriority.Normal)
            : base(readCacheFolder, ThreadPriority.Normal, FileCacheMode.Automatic)
        {
            // Both inner caches are created here; every overridden member below forwards to one or
            // both of them.
            ReadFileCache = initFileCacheInstance(readCacheFolder, FileCacheMode.ReadOnly, threadPriority);
            WriteFileCache = initFileCacheInstance(writeCacheFolder, FileCacheMode.ReadWrite, threadPriority);
        }

        public FileCache ReadFileCache { get; private set; }

        public FileCache WriteFileCache { get; private set; }

        public static FileCache GetFileCache(string readCacheFolder, string writeCacheFolder, InitFileCacheInstance<FileCache> initFileCacheInstance, ThreadPriority threadPriority = ThreadPriority.Normal)
        {
            try
            {
                // Any exception from the factory selects the layered form; the exception itself is
                // dropped.
                return initFileCacheInstance(readCacheFolder, FileCacheMode.ReadWrite, threadPriority);
            }
            catch
            {
                return new ReadWriteFileCache(readCacheFolder, writeCacheFolder, initFileCacheInstance, threadPriority);
            }
        }
        
        public override void Initialize(bool checkHashes = true)
        {
            ReadFileCache.Initialize(checkHashes);
            WriteFileCache.Initialize(checkHashes);
        }

        public override string GetCacheFolder()
        {
            // The write folder is reported, since that is where Add places files.
            return WriteFileCache.GetCacheFolder();
        }

        public override bool Contains(ZENRIVAN.ResourceSystem.Common.FileInfo fileInfo)
        {
            return ReadFileCache.Contains(fileInfo) || WriteFileCache.Contains(fileInfo);
        }

        public override void Add(string sourcePath, ZENRIVAN.ResourceSystem.Common.FileInfo fileInfo)
        {
            WriteFileCache.Add(sourcePath, fileInfo);
        }

        public override void LoadData(ZENRIVAN.ResourceSystem.Common.FileInfo fileInfo, OnProgress onProgress, OnResponse<byte[]> onResponse)
        {
            // A file present in both caches is loaded from the write cache.
            var cache = WriteFileCache.Contains(fileInfo) ? WriteFileCache : ReadFileCache;
            cache.LoadData(fileInfo, onProgress, onResponse);
        }

        public override void LoadBundle(ZENRIVAN.ResourceSystem.Common.FileInfo fileInfo, OnProgress onProgress, OnResponse<AssetBundle> onResponse)
        {
            var cache = WriteFileCache.Contains(fileInfo) ? WriteFileCache : ReadFileCache;
            cache.LoadBundle(fileInfo, onProgress, onResponse);
        }

        public override ZENRIVAN.ResourceSystem.Common.FileInfo GetCachedVersion(ZENRIVAN.ResourceSystem.Common.FileInfo fileInfo)
        {
            var fileInWriteCache = WriteFileCache.GetCachedVersion(fileInfo);
            // A null from the write cache falls through to the read cache.
            return fileInWriteCache ?? ReadFileCache.GetCachedVersion(fileInfo);
        }
    }
}
