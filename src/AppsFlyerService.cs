/*
 * Tracks install attribution with AppsFlyer and registers ad campaigns for the player with the
 * game server. Begin creates a callback object that persists across scenes, initializes the SDK,
 * asks for conversion data to be delivered to that object, and listens for the player loading.
 * SetCampaignId registers a campaign at once if the player is loaded. Otherwise it queues the id
 * until OnPlayerLoaded works through the queue. Each registration first reads the Android
 * advertising ID on a worker thread, then calls the REST API back on the main thread. Success
 * refreshes player info and stores a per-player PlayerPrefs marker so the campaign is not sent
 * again, and a conditions-not-met failure shows a localized popup.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;
using ZENRIVAN.NativeServices;
using UnityEngine;

public class AppsFlyerService: Service
{
    /// <summary>
    /// Created once in Begin and destroyed in End; its name is the target the conversion-data
    /// callbacks are addressed to.
    /// </summary>
    private GameObject _gameObject;

    /// <summary>
    /// Holds campaign ids that arrived before the player loaded. SetCampaignId keeps out
    /// duplicates, and OnPlayerLoaded empties the list.
    /// </summary>
    private readonly List<string> _delayedRegisterIds = new List<string>();
    
    private const string GameObjectName = "AppsFlyerTrackerCallbacks";
    private const string ErrorTitleTag = "hangar/welcome_bonus/conditions_not_met_popup_title";
    private const string ErrorDescTag = "hangar/welcome_bonus/conditions_not_met_popup_text";
    
    public override void Begin()
    {
        // Without this check, calling Begin again would create a second callback object.
        if (_gameObject == null)
        {
            _gameObject = new GameObject(GameObjectName);
            // Keeps the callback receiver alive across scene loads so late conversion results
            // still arrive.
            UnityEngine.Object.DontDestroyOnLoad(_gameObject);
            _gameObject.AddComponent<AppsFlyerTrackerCallbacks>();
        }
        
        AppsFlyer.init("APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("APPSFLYER_APP_ID");
        // Results are delivered by name to the object created above, so GameObjectName and these
        // method names must match what that object handles.
        AppsFlyer.loadConversionData(GameObjectName,
            "didReceiveConversionData",
            "didReceiveConversionDataWithError");

        // Queued campaign ids wait for this event; End removes the handler.
        Player.playerLoadedEvent += OnPlayerLoaded;
    }

    public override void End()
    {
        if (_gameObject != null)
            UnityEngine.Object.Destroy(_gameObject);
        
        Player.playerLoadedEvent -= OnPlayerLoaded;
    }

    private void RegisterAdvertising(string campaignId)
    {
        // The marker key includes Player.id, so another account on the same device can still
        // register the same campaign.
        if (PlayerPrefs.HasKey(GetCampaingKey(campaignId)))
            return;

        if (campaignId != null)
        {
            // The marker is written only after the server accepts, so a failed request leaves the
            // campaign open to be sent again later.
            Action<IdWithMessage> registerAdvertisingSuccess = (message) =>
            {
                RegisterAdvertisingSuccess(message);
                // Only the key's presence matters to HasKey; the stored value is never read.
                PlayerPrefs.SetInt(GetCampaingKey(campaignId), 0);
                PlayerPrefs.Save();
            };
            // The REST call waits for the ads id. The callback runs on the main thread, and it
            // receives an empty string if the lookup failed.
            FetchAdsId((adsId) =>
            {
                RestApiClient.CommonResource.RegisterAdvertising(campaignId, AppsFlyer.getAppsFlyerId(), adsId,
                    registerAdvertisingSuccess, RegisterAdvertisingFail);
            });
        }
    }

    private void RegisterAdvertisingSuccess(IdWithMessage message)
    {
        // Refreshes player info once the server has accepted the registration.
        Player.LoadLightInfo();
    }

    private void RegisterAdvertisingFail(int status, ResponseError code, ErrorMessage message)
    {
        // Only this error code gives the user feedback; any other failure is ignored.
        if (code == ResponseError.CampaignConditionsNotMet)
        {
            GameUI.ErrorPopup.Create(Game.Localization.Localization.GetText(ErrorTitleTag), Game.Localization.Localization.GetText(ErrorDescTag));
        }
    }

    /// <summary>
    /// Gets Google Advertising ID
    /// Calls method GetAdvertisingId on a separate thread, because holding off UI thread will cause ANR
    /// </summary>
    private void FetchAdsId(Action<string> onComplete)
    {
        var thread = new Thread(() =>
        {
            // Starts empty so onComplete still gets a value when the Java class is missing or any
            // Java call throws.
            var adsId = string.Empty;
            try
            {
                // A new managed thread must be attached to the JVM before JNI calls; the finally
                // block detaches it on every path.
                AndroidJNI.AttachCurrentThread();

                var advertisingIdClientJavaClass = PlatformManagement.LoadJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
                if (advertisingIdClientJavaClass != null)
                {
                    var unityPlayerJavaClass = PlatformManagement.LoadJavaClass("com.unity3d.player.UnityPlayer");
                    var currentActivity = unityPlayerJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
                    var advertisingInfo = advertisingIdClientJavaClass.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);

                    if (advertisingInfo != null)
                    {
                        adsId = advertisingInfo.Call<string>("getId");
                    }
                }
            }
            catch(Exception _)
            {
                //Failed to get AdsID
            }
            finally
            {
                AndroidJNI.DetachCurrentThread();
            }

            // Because of operations on main thread UnityEngine.AndroidJavaObject,
            // we need to make onComplete' invocation on main thread
            UnityThreadHelper.Dispatcher.Dispatch(() =>
            {
                onComplete.Invoke(adsId);
            });
        });
        // Returns immediately; onComplete fires later on the main thread, possibly after End has
        // run.
        thread.Start();
    }
    public void SetCampaignId(string id)
    {
        // Duplicates are only caught while still queued; after the queue is emptied, the
        // PlayerPrefs marker filters repeats instead.
        if (_delayedRegisterIds.Contains(id))
        {
            return;
        }

        if (Player.isLoaded)
        {
            RegisterAdvertising(id);
        }
        else
        {
            _delayedRegisterIds.Add(id);
        }
    }

    private string GetCampaingKey(string id)
    {
        // Example: campaign "c1" and player 42 give the key "c1;42".
        return $"{id};{Player.id}";
    }
    
    private void OnPlayerLoaded()
    {
        foreach (var campaignId in _delayedRegisterIds)
        {
            RegisterAdvertising(campaignId);
        }
        
        // Cleared after the loop rather than inside it, because removing items during the foreach
        // would throw.
        _delayedRegisterIds.Clear();
    }
}
