using System;
using UnityEngine;

namespace Game.LOD
{
  /// <summary>
  /// Quality group for the image cache size limits, 150 and 200 by default. CanQualityBeSwitched
  /// always returns false, which blocks any switch between levels of this group.
  /// </summary>
  [Serializable]
  public class ImageCacheProperties : QualityProperties
  {
    public int MinCacheSize = 150;
    public int MaxCacheSize = 200;
  }

  [Serializable]
  public class ImageCacheQuality : SerializableQuality
  {
    public ImageCacheQuality(){}

    public override bool CanQualityBeSwitched(QualityProperties oldOne, QualityProperties newOne)
    {
      return false;
    }

    protected override QualityProperties CreateDefault()
    {
      return new ImageCacheProperties();
    }
  }
}
