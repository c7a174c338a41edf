/*
 * CommonQualityProperties holds general rendering and app settings for one quality level.
 * CommonQuality supplies the default level and, in Apply, pushes a level into Unity's
 * QualitySettings and Application.targetFrameRate. Apply then sets the screen resolution from the
 * stored original size, halving it when ReducedScreenSize is on, and passes the smaller screen
 * side to every ChangeScaleFactorByHeight. It also records the screen and rendered sizes in static
 * fields. AndroidDeviceInfo may write the static original size before Apply runs.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using ZENRIVAN.NativeServices;

namespace Game.LOD
{
  [Serializable]
  public class CommonQualityProperties : QualityProperties
  {
    public AnisotropicFiltering AnisotropicFiltering;
    public int AntiAliasing;
    public bool RealtimeReflectionProbes;
    public bool BillboardsFaceCamera;
    public BlendWeights BlendWeights;
    public int Vsync;
    public float GeometryLODBias;
    public int MaximumLODLevel;
    public int ParticleRaycastBudget;
    public int CorpsesCount;

    /// <summary>
    /// The screen size is divided by this to get the rendered size, so 1.5 on a 1920 by 1080 screen
    /// gives 1280 by 720.
    /// </summary>
    public float RenderedResolutionDegrade = 1f;
    public static readonly int MaxTextureDownscale = 2;

    public int TargetFrameRate;
    public bool ReducedScreenSize;

    public bool UseMechCacheInHangar = true;

    public float UnloadPeriodImGameplay;
    public bool SingleLodMemoryOprimization;
    public int SingleLodIndex;

    public float UnloadPeriodInMenu;

    public bool AdsEnabled;
  }

  [Serializable]
  public class CommonQuality : SerializableQuality
  {
    /// <summary>
    /// These statics are shared with AndroidDeviceInfo.GetDeviceResolutionGrade. Whichever code
    /// runs first sets them.
    /// </summary>
    public static int originalWidth;
    public static int originalHeight = 0;
    public static int currentScreenHeight;
    public static int currentScreenWidth;

    private static int _currentRenderedHeight;
    private static int _currentRenderedWidth;

    public CommonQuality()
    {
    }

    /// <summary>
    /// The fallback level named "Default" has a 30 fps target, a LOD bias of 0.7, one bone weight,
    /// no anisotropic filtering, full resolution and the mech cache enabled in the hangar.
    /// </summary>
    protected override QualityProperties CreateDefault()
    {
      return new CommonQualityProperties
      {
        Level = "Default",
        AnisotropicFiltering = AnisotropicFiltering.Disable,
        AntiAliasing = 0,
        RealtimeReflectionProbes = false,
        BillboardsFaceCamera = false,
        BlendWeights = BlendWeights.OneBone,
        Vsync = 0,
        TargetFrameRate = 30,
        GeometryLODBias = 0.7f,
        MaximumLODLevel = 0,
        ParticleRaycastBudget = 64,
        CorpsesCount = 12,
        RenderedResolutionDegrade = 1f,
        ReducedScreenSize = false,
        SingleLodMemoryOprimization = false,
        SingleLodIndex = 0,
        AdsEnabled = false,
        UseMechCacheInHangar = true
      };
    }

    public override bool CanQualityBeSwitched(QualityProperties oldOne, QualityProperties newOne)
    {
      // A switch is allowed only when both levels have the same ReducedScreenSize value.
      return (oldOne as CommonQualityProperties).ReducedScreenSize == (newOne as CommonQualityProperties).ReducedScreenSize;
    }

    protected override void Apply(QualityProperties setting, bool resetQualityIndexDiff = true)
    {
      base.Apply(setting, resetQualityIndexDiff);

      CommonQualityProperties qualityProperties = setting as CommonQualityProperties;

      QualitySettings.antiAliasing = 0;
      QualitySettings.realtimeReflectionProbes = qualityProperties.RealtimeReflectionProbes;
      QualitySettings.billboardsFaceCameraPosition = qualityProperties.BillboardsFaceCamera;
      QualitySettings.blendWeights = qualityProperties.BlendWeights;
      QualitySettings.vSyncCount = qualityProperties.Vsync;
      QualitySettings.lodBias = qualityProperties.GeometryLODBias;
      QualitySettings.maximumLODLevel = qualityProperties.MaximumLODLevel;
      QualitySettings.particleRaycastBudget = qualityProperties.ParticleRaycastBudget;
      QualitySettings.anisotropicFiltering = qualityProperties.AnisotropicFiltering;
      Application.targetFrameRate = qualityProperties.TargetFrameRate;

      //screen size set
      if (originalHeight == 0)
      {
        // Seeded once from QualityManager. Later calls keep the stored size even if
        // QualityManager's size changes.
        originalWidth = QualityManager.width;
        originalHeight = QualityManager.height;
      }

      int screenW = originalWidth;
      int screenH = originalHeight;
      if (qualityProperties.ReducedScreenSize)
      {
        // The shift halves each side and drops any remainder, so 2560 by 1440 becomes 1280 by 720
        // and an odd 1081 becomes 540.
        screenW >>= 1;
        screenH >>= 1;
      }

      if (!PlatformManagement.CurrentDevice.InMultiWindowMode && !PlatformManagement.CurrentDevice.IsSamsungDex)
      {
        // In multi-window or DeX mode the resolution is left alone and the current QualityManager
        // size is recorded in its place.
        Screen.SetResolution(screenW, screenH, Screen.fullScreen);
      }
      else
      {
        screenW = QualityManager.width;
        screenH = QualityManager.height;
      }

      ChangeScaleFactorByHeight[] scaleFactorChangers = Object.FindObjectsOfType<ChangeScaleFactorByHeight>();
      for (int i = 0; i < scaleFactorChangers.Length; i++)
        scaleFactorChangers[i].UpdateScale(Math.Min(screenW, screenH));

      currentScreenHeight = screenH;
      currentScreenWidth = screenW;
      // The float division is truncated to an int, so 1080 / 1.5 gives 720.
      _currentRenderedHeight = (int)((float)currentScreenHeight / qualityProperties.RenderedResolutionDegrade);
      _currentRenderedWidth = (int)((float)currentScreenWidth / qualityProperties.RenderedResolutionDegrade);
    }

    public static int currentRenderedWidth
    {
      get
      {
        // In multi-window or DeX mode the getter returns the live Screen width and ignores the
        // cached value. The setter only changes the cached value.
        return PlatformManagement.CurrentDevice.InMultiWindowMode || PlatformManagement.CurrentDevice.IsSamsungDex ?
        Screen.width : _currentRenderedWidth;
      }
      set { _currentRenderedWidth = value; }
    }

    public static int currentRenderedHeight
    {
      get
      {
        // Follows the same rule as currentRenderedWidth, using the live Screen height.
        return PlatformManagement.CurrentDevice.InMultiWindowMode || PlatformManagement.CurrentDevice.IsSamsungDex ?
        Screen.height : _currentRenderedHeight;
      }
      set { _currentRenderedHeight = value; }
    }
  }
}
