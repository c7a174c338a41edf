/*
 * Shows Unity video ads for in-game ad kinds, using a placements table loaded from a resource file
 * that maps each VideoAdInGame value to a Unity placement id. Begin initializes the Unity Ads SDK
 * only when quality settings enable ads and LoadConfig succeeds. GetPlacementState, IsReady and
 * ShowAd resolve a kind the same way: SimpleAd, or a kind mapped to NoPlacement, goes to the
 * default placement; any other mapped id is passed through; an unmapped kind counts as
 * unavailable. ShowAd returns a holder for the result and brackets the show with the loading
 * splash and an ads status mail message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Game;
using Game.Core;
using Game.LOD;
using Game.Mail;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Menu places for different ad placements
/// </summary>
public class PlacementsConfig
{
    /// <summary>
    /// Empty until LoadConfig replaces the whole dictionary with the deserialized one; a value
    /// equal to NoPlacement selects the default Unity placement.
    /// </summary>
    public Dictionary<VideoAdInGame, string> Placements = new Dictionary<VideoAdInGame, string>();
}

/// <summary>
/// Service provides showing advertisements in the game according to <see cref="AdsPlacementsFilePath"/> placements file.
/// </summary>
public class AdsService : Service
{
    public const string AdsPlacementsFilePath = "Ads/AdsPlacements";

    private const string UnityAdsGameID = "YOUR_UNITY_ADS_GAME_ID";
    /// <summary>
    /// Value in the placements file meaning the kind is enabled but uses the default placement
    /// rather than a named one.
    /// </summary>
    private const string NoPlacement = "NoPlacement";
 
    private PlacementsConfig _placementsConfig = new PlacementsConfig();

    public override void Begin()
    {
        base.Begin();

        // The && short-circuits, so the placements file is not read when quality settings disable
        // ads; the table then stays empty and every kind except SimpleAd reports Disabled.
        if (ApplicationContext.QualityService.GetQualityProperties<CommonQualityProperties>().AdsEnabled && LoadConfig())
        {
            Advertisement.Initialize(UnityAdsGameID, false);
        }
    }

    public PlacementState GetPlacementState(VideoAdInGame placement)
    {
        // SimpleAd bypasses the table here and asks for the default placement state.
        if (placement == VideoAdInGame.SimpleAd)
        {
            return Advertisement.GetPlacementState();
        }

        string unityPlacement;
        if (_placementsConfig.Placements.TryGetValue(placement, out unityPlacement))
        {
            return string.Equals(unityPlacement, NoPlacement) ? Advertisement.GetPlacementState() : Advertisement.GetPlacementState(unityPlacement);
        }
        return PlacementState.Disabled;
    }

    public bool IsAdsEnables()
    {
        return Advertisement.isInitialized && Advertisement.isSupported;
    }

    public bool IsReady(VideoAdInGame placement)
    {
        if (placement == VideoAdInGame.SimpleAd)
        {
            return Advertisement.IsReady();
        }

        string unityPlacement;
        if (_placementsConfig.Placements.TryGetValue(placement, out unityPlacement))
        {
            return string.Equals(unityPlacement, NoPlacement) ? Advertisement.IsReady() : Advertisement.IsReady(unityPlacement);
        }
        return false;
    }

    /// <summary>
    /// Calls the Unity ad show dialog and wait for result.
    /// <see cref="fail"/>if result of showing the simple ad fails.
    /// <see cref="success"/>if result of showing the simple ad is succeed.
    /// </summary>
    /// <returns>The holder of the call.</returns>
    public Holder ShowAd(VideoAdInGame placement, Action success, Action<ShowResult> fail)
    {
        var holder = new SimpleHolder();

        Action<ShowResult> adHandleCallback = result =>
        {
            MenuContext.CoreGameUI.HideLoadingSplash();
            MailMessenger.AddMessageToInbox(new AdsShowStatusMailMessage(false));
            if(result == ShowResult.Finished)
                holder.SafeDeliver (() => success.SafeInvoke());
            else
            {
                holder.SafeDeliver(() => fail.SafeInvoke(result));
                AnalyticsUtils.TrackVideoAdIntegrationFail(placement, result);
            }
        };

        string unityPlacement;
        if (_placementsConfig.Placements.TryGetValue(placement, out unityPlacement))
        {
            // The kind is mapped. If it is not ready, fail runs synchronously with Failed and no
            // holder is returned, so callers must handle a null holder both here and for unmapped
            // kinds at the end.
            if (!IsReady(placement))
            {
                fail (ShowResult.Failed);
                return null;
            }

            // The splash and the true status message pair with the HideLoadingSplash call and
            // false message in adHandleCallback, which runs on every show result.
            MenuContext.CoreGameUI.ShowLoadingSplash(true);
            MailMessenger.AddMessageToInbox(new AdsShowStatusMailMessage(true));
            if (placement == VideoAdInGame.SimpleAd)
            {
                Advertisement.Show(new ShowOptions { resultCallback = adHandleCallback });
                return holder;
            }

            if (_placementsConfig.Placements.TryGetValue(placement, out unityPlacement))
            {
                if (string.Equals(unityPlacement, NoPlacement))
                {
                    Advertisement.Show(new ShowOptions { resultCallback = adHandleCallback });
                }
                else
                {
                    Advertisement.Show(unityPlacement, new ShowOptions { resultCallback = adHandleCallback });
                }
                return holder;
            }
        }


        return null;
    }

    private bool LoadConfig()
    {
        try
        {
            // Resources.Load takes the path without extension. A missing asset leaves the table
            // empty and returns false, and an exception from loading or deserializing is swallowed
            // with the same result.
            var configTextAsset = Resources.Load(AdsPlacementsFilePath) as TextAsset;
            if (configTextAsset != null)
            {
                using  (var memoryStream = new MemoryStream(configTextAsset.bytes))
                {
                    _placementsConfig.Placements = SerializationUtils<Dictionary<VideoAdInGame, string>>.Deserialize(memoryStream);
                }
                return true;
            }
        }
        catch (Exception)
        {
        }
        return false;
    }
}
