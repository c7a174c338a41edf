/*
 * Serializable lookup tables that map a device to a quality level name. iOS devices are matched by
 * DeviceGeneration, falling back to the iPhone6S entry. Android devices are tried against exact
 * device-name tweaks, then GPU-and-resolution tweaks, then the performance-tier table. The Android
 * lookup returns null when nothing matches.
 */
using System;
using System.Collections.Generic;
using ZENRIVAN.NativeServices;
using UnityEngine.iOS;

namespace Game.LOD
{
  [System.Serializable]
  public class IOSDeviceQualityMap
  {
    public UnityEngine.iOS.DeviceGeneration Generation;
    public string Quality;
  }

  [System.Serializable]
  public class PreciseAndroidMap
  {
    /// <summary>
    /// Decides whether Key is compared with the device name or with the GPU-and-resolution string.
    /// </summary>
    public TweakType TweakType;
    public string Key;
    public string Quality;
  }

  [System.Serializable]
  public class AndroidDeviceQualityMap
  {
    public AndroidDevicePerformance Generation;
    public string Quality;
  }

  [System.Serializable]
  public class IOSDeviceToQualityMapper
  {
    public List<IOSDeviceQualityMap> IOSDevicesMap = new List<IOSDeviceQualityMap>();

    public string GetSettingsForIOSDevice(UnityEngine.iOS.DeviceGeneration gen)
    {
      IOSDeviceQualityMap deviceMap = IOSDevicesMap.Find ((IOSDeviceQualityMap pair) => pair.Generation == gen);
      if (deviceMap != null) 
      {
        return deviceMap.Quality;
      }

      // A generation with no entry gets the quality mapped for iPhone6S.
      return IOSDevicesMap.Find((IOSDeviceQualityMap p) => p.Generation == DeviceGeneration.iPhone6S).Quality;
    }
  }

  [System.Serializable]
  public class AndroidDeviceToQualityMapper
  {
    public List<AndroidDeviceQualityMap> AndroidDevicesMap = new List<AndroidDeviceQualityMap>();
    public List<PreciseAndroidMap> AndroidDevicesPreciseTweaking = new List<PreciseAndroidMap>();

    public string GetSettingsForAndroidDevice(AndroidDevicePerformance gen)
    {
      string devName = PlatformManagement.CurrentDevice.DeviceName;
      // CompareTo must return 0, so the key has to equal the device name, including case.
      PreciseAndroidMap deviceNameMap = AndroidDevicesPreciseTweaking.Find ((PreciseAndroidMap pair) => devName.CompareTo(pair.Key) == 0 && pair.TweakType == TweakType.DeviceName);
      if (deviceNameMap != null) 
      {
        return deviceNameMap.Quality;
      }

      // A "Mali-G72 MP3" GPU on an HD screen gives the key "mali-g72mp3HD".
      string gpuName = QualityMapperUtils.GetQualityMapperGpuHDString();
      PreciseAndroidMap gpuMap = AndroidDevicesPreciseTweaking.Find ((PreciseAndroidMap pair) => gpuName.CompareTo(pair.Key) == 0 && pair.TweakType == TweakType.GPUAndResolution);
      if (gpuMap != null) 
      {
        return gpuMap.Quality;
      }

      // Entries are searched in list order and the first match wins.
      AndroidDeviceQualityMap deviceMap = AndroidDevicesMap.Find ((AndroidDeviceQualityMap pair) => pair.Generation == gen);
      if (deviceMap != null)
      {
        return deviceMap.Quality;
      }

      return null;
    }
  }
}
