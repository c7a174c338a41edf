/*
 * Loads assets and scenes from a main provider and, when its response has errors, repeats the same
 * request on a default provider, so the caller gets the second provider's response instead.
 * LoadAsset and LoadAssets share one pattern. A local processRequest lambda issues the call and
 * records the request it returns. The main-provider callback re-enters that lambda with the
 * default provider on failure. A counter that goes up on each attempt lets the outer call detect a
 * fallback that ran synchronously inside it. Lookups ask the main provider first and then the
 * default one, while unloads go to both and ignore exceptions from either.
 */
using System;
using System.Collections.Generic;
using ZENRIVAN.Common.Responses;
using ZENRIVAN.ResourceSystem.Infrastructure;
using ZENRIVAN.ResourceSystem.ResourceProviders.AssetsProvider;
using UnityEngine.SceneManagement;

namespace ZENRIVAN.ResourceSystem.DefaultImplementations
{
    /// <summary>
    /// Each override here forwards to one or both of the two providers below.
    /// </summary>
    public class FallbackAssetProvider : AssetsProviderWithMemoryCache
    {
        #region constructors

        public FallbackAssetProvider()
        {
        }
        #endregion

        #region properties

        /// <summary>
        /// Asked first for every load and lookup.
        /// </summary>
        public AssetsProviderWithMemoryCache MainAssetsProvider { get; private set; }

        /// <summary>
        /// Used for loads only when the main provider's response has errors, and for lookups only
        /// when the main one yields false or null; unloads always reach it too.
        /// </summary>
        public AssetsProviderWithMemoryCache DefaultAssetsProvider { get; private set; }
        #endregion

        #region publicMethods

        public override LoadAssetRequest<TAssetType> LoadAsset<TAssetType>(
            string assetKey,
            IReferrer referrer,
            OnResponse<TAssetType> onResponse,
            OnProgress onProgress = null,
            RequestPriority priority = RequestPriority.Critical,
            ReferenceInfo forceReferenceInfo = null,
            Common.LoadMode loadMode = Common.LoadMode.Default)
        {
            // Stays null until a provider call returns a request. It is returned synchronously, so
            // the caller may already hold this wrapper when a later fallback swaps its inner
            // request.
            LoadAssetRequestWrapper<TAssetType> requestWrapper = null;
            int attempt = 0;
            // The attempt counter and the wrapper are captured by this lambda, so the main and
            // default calls share them.
            Action<AssetsProviderWithMemoryCache, OnResponse<TAssetType>> processRequest =
                delegate(AssetsProviderWithMemoryCache provider, OnResponse<TAssetType> onLoadResponse)
                {
                    try
                    {
                        // Trace of a synchronous failure: the main call takes attempt 1, and its
                        // callback fires inside LoadAsset with errors. The nested default call
                        // then takes attempt 2 and builds the wrapper. The outer call sees 1 != 2
                        // and leaves the wrapper pointing at the default request.
                        var currentAttempt = ++attempt;
                        var request = provider.LoadAsset(assetKey, referrer,
                            onLoadResponse, onProgress, priority, forceReferenceInfo, loadMode);
                        // A retry started inside this call has already set the wrapper.
                        if (currentAttempt != attempt)
                        {
                            return;
                        }
                        // The first request returned creates the wrapper. A fallback that happens
                        // after the main call has returned goes through SetInnerRequest, so
                        // existing holders of the wrapper follow the default request.
                        if (requestWrapper == null)
                        {
                            requestWrapper = new LoadAssetRequestWrapper<TAssetType>(request);
                        }
                        else
                        {
                            requestWrapper.SetInnerRequest(request);
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions go to the callback through Call rather than being thrown. A
                        // failure in the main call reaches the main-provider callback below, and a
                        // failure in the default call reaches the caller's onResponse.
                        onLoadResponse.Call(e);
                    }
                };

            // The main-provider callback chooses the route: errors restart the load on the default
            // provider with the caller's callback, and success is passed straight to the caller.
            processRequest(MainAssetsProvider, delegate(ObjectResponse<TAssetType> mainProviderResponse)
            {
                if (mainProviderResponse.HasErrors)
                {
                    processRequest(DefaultAssetsProvider, onResponse);
                }
                else
                {
                    onResponse(mainProviderResponse);
                }
            });

            // If both provider calls throw, no request was returned and this is null.
            return requestWrapper;
        }
        

        public override List<LoadAssetRequest<TAssetType>> LoadAssets<TAssetType>(List<string> assetKeys, IReferrer referrer,
            OnResponse onResponse,
            OnProgress onProgress = null,
            RequestPriority priority = RequestPriority.Critical,
            ReferenceInfo forceReferenceInfo = null, Common.LoadMode loadMode = Common.LoadMode.Default)
        {
            // This same list instance is returned to the caller and refilled if the fallback runs,
            // so an asynchronous fallback changes a list the caller already holds.
            var resultRequests = new List<LoadAssetRequest<TAssetType>>(assetKeys.Count);
            int attempt = 0;

            Action<AssetsProviderWithMemoryCache, OnResponse> processRequest =
                delegate(AssetsProviderWithMemoryCache provider, OnResponse onLoadResponse)
                {
                    try
                    {
                        var currentAttempt = ++attempt;
                        // Clearing first drops the main provider's requests when the default
                        // provider takes over.
                        resultRequests.Clear();
                        var requests = provider.LoadAssets<TAssetType>(assetKeys, referrer,
                            onLoadResponse, onProgress, priority, forceReferenceInfo, loadMode);
                        // A retry started inside this call has already filled the list.
                        if (currentAttempt == attempt)
                        {
                            resultRequests.AddRange(requests);
                        }
                    }
                    catch (Exception e)
                    {
                        // If the main call throws after Clear, the list stays empty unless the
                        // fallback fills it.
                        onLoadResponse.Call(e);
                    }
                };

            processRequest(MainAssetsProvider, delegate(SimpleResponse mainProviderResponse)
            {
                if (mainProviderResponse.HasErrors)
                {
                    processRequest(DefaultAssetsProvider, onResponse);
                }
                else
                {
                    onResponse(mainProviderResponse);
                }
            });

            return resultRequests;
        }
        

        public override bool IsInMemory(string assetKey)
        {
            // Exceptions count as not in memory, so a throwing provider never aborts the check.
            Func<AssetsProviderWithMemoryCache, bool> tryExecutFunc =
                delegate(AssetsProviderWithMemoryCache provider)
                {
                    try
                    {
                        return provider.IsInMemory(assetKey);
                    }
                    catch
                    {
                        return false;
                    }
                };

            // Short-circuits: the default provider is asked only when the main one answers false
            // or throws.
            return tryExecutFunc(MainAssetsProvider) || tryExecutFunc(DefaultAssetsProvider);
        }
        

        public override TAssetType GetAsset<TAssetType>(string assetKey, IReferrer referrer) 
        {
            Func<AssetsProviderWithMemoryCache, TAssetType> tryExecutFunc =
                delegate(AssetsProviderWithMemoryCache provider)
                {
                    try
                    {
                        return provider.GetAsset<TAssetType>(assetKey, referrer);
                    }
                    catch
                    {
                        // A throwing provider is treated like a missing asset.
                        return null;
                    }
                };

            // A null from the main provider, whether returned or caused by an exception, sends the
            // lookup to the default provider; null from both is returned as is.
            return tryExecutFunc(MainAssetsProvider) ?? tryExecutFunc(DefaultAssetsProvider);
        }
        

        public override LoadSceneRequest LoadScene(string sceneKey, IReferrer referrer,
            OnResponse onResponse,
            OnProgress onProgress = null, LoadSceneMode loadSceneMode = LoadSceneMode.Single,
            RequestPriority priority = RequestPriority.Critical, Common.LoadMode loadMode = Common.LoadMode.Default)
        {
            // No request object is kept, so the outcome is reported only through onResponse.
            Action<AssetsProviderWithMemoryCache, OnResponse> processRequest =
                delegate(AssetsProviderWithMemoryCache provider, OnResponse onLoadResponse)
                {
                    try
                    {
                        provider.LoadScene(sceneKey, referrer, onLoadResponse, onProgress, loadSceneMode, priority, loadMode);
                    }
                    catch (Exception e)
                    {
                        onLoadResponse.Call(e);
                    }
                };

            processRequest(MainAssetsProvider, delegate(SimpleResponse mainProviderResponse)
            {
                if (mainProviderResponse.HasErrors)
                {
                    processRequest(DefaultAssetsProvider, onResponse);
                }
                else
                {
                    onResponse(mainProviderResponse);
                }
            });

            // Callers always get null here; completion comes only through the callbacks.
            return null;
        }
        

        public override void UnloadCurrentScene()
        {
            // Each provider gets its own try block so an exception from the main one does not stop
            // the default one from unloading; errors are not reported.
            try
            {
                MainAssetsProvider.UnloadCurrentScene();
            }
            catch
            {
                // ignored
            }
            try
            {
                DefaultAssetsProvider.UnloadCurrentScene();
            }
            catch
            {
                // ignored
            }
        }
        
        public override void Unload(List<string> assetKeys, ReferenceInfo referenceInfo)
        {
            // Both providers receive the same keys and reference info, whichever one served the
            // load.
            try
            {
                MainAssetsProvider.Unload(assetKeys, referenceInfo);
            }
            catch
            {
                // ignored
            }
            try
            {
                DefaultAssetsProvider.Unload(assetKeys, referenceInfo);
            }
            catch
            {
                // ignored
            }
        }
        
        public override void UnloadUnused()
        {
            // Same pattern: both providers are asked, and failures are ignored.
            try
            {
                MainAssetsProvider.UnloadUnused();
            }
            catch
            {
                // ignored
            }
            try
            {
                DefaultAssetsProvider.UnloadUnused();
            }
            catch
            {
                // ignored
            }
        }
        #endregion
    }
}
