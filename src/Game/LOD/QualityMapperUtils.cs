/*
 * Builds the GPU lookup key: the GPU name with spaces removed and lowercased, followed by the
 * grade name. For example, "Adreno (TM) 530" on UHD gives "adreno(tm)530UHD".
 */
using System;
using ZENRIVAN.NativeServices;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.iOS;

namespace Game.LOD
{
  public static class QualityMapperUtils
  {
    public static string GetQualityMapperGpuHDString()
    {
      return SystemInfo.graphicsDeviceName.Replace(" ", String.Empty).ToLower() + AndroidDeviceInfo.GetDeviceResolutionGrade();
    }
  }
}
