/*
 * Sorts an Android device into a performance tier using its graphics API and GPU name, then moves
 * that tier up by a screen resolution grade. GetAndroidDeviceClass first checks ETC2 texture
 * support and the API level. It then uses ParseModelNumber to read the first run of digits in the
 * GPU name and compares that number with thresholds for each vendor. It ends by calling
 * GetDeviceResolutionGrade. That call also writes CommonQuality's static original width and
 * height, which CommonQuality.Apply later uses to set the screen size.
 */
using ZENRIVAN.NativeServices;

namespace Game.LOD
{
  public static class AndroidDeviceInfo
  {
    /// <summary>
    /// The grade starts at SD. It becomes UHD for a matching Samsung model, or when the width is
    /// over 1920 and the dpi is over 500. Otherwise it becomes HD when the dpi is over 300. Each
    /// call can also overwrite CommonQuality.originalWidth and originalHeight.
    /// </summary>
    public static DeviceResolutionGrade GetDeviceResolutionGrade()
    {
      DeviceResolutionGrade result = DeviceResolutionGrade.SD;
      string dname = PlatformManagement.CurrentDevice.DeviceName;
      // The match is case-sensitive and needs "samsung" plus an "SM-G9" or "SM-G89" model code in
      // the device name. A device in DeX mode never matches.
      bool isSamsung = dname.Contains("samsung") 
        && (dname.Contains ("SM-G9") || dname.Contains("SM-G89")) 
        && !ZENRIVAN.NativeServices.PlatformManagement.CurrentDevice.IsSamsungDex;

      if (isSamsung)
      {
        CommonQuality.originalHeight = 1440;
        // The height is fixed at 1440 and the width keeps the QualityManager aspect ratio. The
        // multiply runs before the integer divide, so 2220 by 1080 gives 1440 * 2220 / 1080 =
        // 2960.
        CommonQuality.originalWidth = CommonQuality.originalHeight * QualityManager.width / QualityManager.height;
      }
      else if (CommonQuality.originalWidth == 0)
      {
        // These are seeded only while still unset, so a size stored earlier wins. The Samsung
        // branch overwrites the size on every call.
        CommonQuality.originalWidth = QualityManager.width;
        CommonQuality.originalHeight = QualityManager.height;
      }

      // Screen.width is the fallback when QualityManager also reported a width of 0.
      int deviceWidth = CommonQuality.originalWidth == 0 ? UnityEngine.Screen.width : CommonQuality.originalWidth;

      // A Samsung match is graded UHD whatever its dpi is.
      if ((deviceWidth > 1920 && UnityEngine.Screen.dpi > 500) || isSamsung)
      {
        result = DeviceResolutionGrade.UHD;
      }
      else if (UnityEngine.Screen.dpi > 300)
      {
        result = DeviceResolutionGrade.HD;
      }

      return result;
    }

    /// <summary>
    /// Finds the first digit and then reads the unbroken run of digits after it. "mali-t760" gives
    /// 760 and "adreno (tm) 530" gives 530. It returns false with result 0 when there are no digits
    /// or when the run is too long for int.
    /// </summary>
    private static bool ParseModelNumber(string deviceModel, out int result)
    {
      char[] nameChars = deviceModel.ToCharArray();
      
      int numberStart = 0;
      int nameLength = nameChars.Length;

      for (; numberStart < nameLength; numberStart++)
      {
        if (nameChars[numberStart] >= '0' && nameChars[numberStart] <= '9')
        {
          break;
        }
      }


      int i = numberStart;
      for (; i < nameLength; i++)
      {
        if (nameChars[i] < '0' || nameChars[i] > '9')
        {
          break;
        }
      }
      result = 0;
      if (numberStart < nameLength)
      {
        string numberString = new string(nameChars, numberStart, i - numberStart);
        if (int.TryParse(numberString, out result))
        {
          return true;
        }
      }
      return false;
    }

    public static AndroidDevicePerformance GetAndroidDeviceClass(out bool hasNoTextureCompression)
    {
      hasNoTextureCompression = false;
      //unsupported texture compression leads to uncompressed texture usage
      //that also leads to poor performance on devices with limited GPU memory
      if (!UnityEngine.SystemInfo.SupportsTextureFormat(UnityEngine.TextureFormat.ETC2_RGBA8))
      {
        hasNoTextureCompression = true;
      }

      AndroidDevicePerformance result;
      bool isOpenGlV3 = false;
      switch (UnityEngine.SystemInfo.graphicsDeviceType)
      {
        case UnityEngine.Rendering.GraphicsDeviceType.OpenGLES3:
        case UnityEngine.Rendering.GraphicsDeviceType.OpenGLCore:
          isOpenGlV3 = true;
          break;
        case UnityEngine.Rendering.GraphicsDeviceType.OpenGLES2:
          // A context created as ES2 still counts as version 3 when the driver's version string
          // starts with "OpenGL ES 3.".
          isOpenGlV3 = UnityEngine.SystemInfo.graphicsDeviceVersion.StartsWith("OpenGL ES 3.");
          break;
        // Any other API, including Vulkan, takes the non-GLES3 path below.
        default:
          isOpenGlV3 = false;
          break;
      }

      if (isOpenGlV3)
      {
        // The name is lowercased so the vendor prefix checks ignore case.
        string gpuName = UnityEngine.SystemInfo.graphicsDeviceName.ToLower();
        bool isHighEndGPU = false;
        bool isLowEndGPU = false;

        if (gpuName.StartsWith("mali"))
        {
          int model = 0;
          if (ParseModelNumber(gpuName, out model))
          {
            if (gpuName.Contains("mali-g"))
            {
              // Every Mali-G GPU is high end, but only when the name contains digits that
              // ParseModelNumber can read.
              isHighEndGPU = true;
            }
            else
            {
              // Older Mali GPUs need a model of at least 700 with the last two digits at 50 or
              // more. So 760 is high end, while 720 and 628 are not.
              isHighEndGPU = model >= 700 && !((model % 100) < 50);
            }
          }
        }
        else if (gpuName.StartsWith("adreno"))
        {
          int model = 0;
          if (ParseModelNumber(gpuName, out model))
          {
            // For Adreno, 320 is low end, 330 to 419 is mid end, and 420 or more, such as 530, is
            // high end.
            isLowEndGPU = model < 330;
            isHighEndGPU = model >= 420;
          }
        }
        else if (gpuName.StartsWith("tegra") || gpuName.StartsWith("nvidia tegra"))
        {
          isHighEndGPU = true;
        }
        else if (gpuName.StartsWith("powervr"))
        {
          int model = 0;
          if (ParseModelNumber(gpuName, out model))
          {
            // "powervr rogue g6430" parses to 6430, which passes the 6400 threshold.
            isHighEndGPU = model >= 6400;
          }
        }

        // A GPU with no match, or with an unreadable model number, ends up MidEnd.
        if (isLowEndGPU)
        {
          result = AndroidDevicePerformance.Lowend;
        }
        else if (!isHighEndGPU)
        {
          result = AndroidDevicePerformance.MidEnd;
        }
        else
        {
          result = AndroidDevicePerformance.HighEnd;
        }
      }
      else
      {
        // Without GLES3 the device is always flagged as lacking texture compression. The SGX
        // checks run on the name as reported, so they are case-sensitive.
        hasNoTextureCompression = true;
        string gpuName = UnityEngine.SystemInfo.graphicsDeviceName;
        if (gpuName.Contains("SGX 543")
          || gpuName.Contains("SGX 544")
          || gpuName.Contains("SGX 554"))
        {
          result = AndroidDevicePerformance.MidEnd;
        }
        else
        {
          result = AndroidDevicePerformance.Lowend;
        }
      }

      // The tier's underlying enum value goes up by 3 for HD and by 6 for UHD. A MidEnd GPU on an
      // HD screen therefore gets the value of MidEnd plus 3.
      DeviceResolutionGrade resolutionGrade = GetDeviceResolutionGrade();
      if (resolutionGrade == DeviceResolutionGrade.HD)
      {
        result += 3;
      }
      else if (resolutionGrade == DeviceResolutionGrade.UHD)
      {
        result += 6;
      }

      return result;
    }
  }
}
