/*
 * Loads quality data from the embedded "Quality/qm" text resource, using the type list in
 * "Quality/qm_types" as the deserializer's known types. GetMd5Hash hashes the same resource.
 * Unlike the cached source, a missing resource or type list gives an empty QualitiesData instead
 * of null. An exception during loading gives null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace Game.LOD
{
  public sealed class EmbeddedQualityDataSource : QualityDataSourceBase
  {
    public const string ResourcesPath = "Quality/qm";

    public EmbeddedQualityDataSource()
    {
    }

    public override QualitiesData Load()
    {
      QualitiesData qualitiesData;
      try
      {
        List<Type> usedTypes = GetUsedTypes();
        TextAsset sourceAsset = Resources.Load(ResourcesPath) as TextAsset;
        if (usedTypes != null && sourceAsset != null)
        {
          using (MemoryStream memoryStream = new MemoryStream(sourceAsset.bytes))
            qualitiesData = SerializationUtils<QualitiesData>.DeserializeXml(memoryStream, usedTypes.ToArray());
        }
        else
          qualitiesData = new QualitiesData();
        // The asset is unloaded after reading so its bytes don't stay in memory.
        Resources.UnloadAsset(sourceAsset);
      }
      catch (Exception)
      {
        qualitiesData = null;
      }
      return qualitiesData;
    }

    public override string GetMd5Hash()
    {
      TextAsset sourceAsset = Resources.Load(ResourcesPath) as TextAsset;
      if (sourceAsset == null)
        return string.Empty;
      string result;
      using (MemoryStream inputStream = new MemoryStream(sourceAsset.bytes))
        result = BitConverter.ToString(MD5.Create().ComputeHash(inputStream));
      return result;
    }

    /// <summary>
    /// Returns null when the type resource is missing. Otherwise the resource is unloaded once its
    /// type list has been deserialized.
    /// </summary>
    public List<Type> GetUsedTypes()
    {
      TextAsset textInfo = Resources.Load("Quality/qm_types") as TextAsset;
      if (textInfo != null)
      {
        List<Type> usedTypes;
        using (MemoryStream memoryStream = new MemoryStream(textInfo.bytes))
          usedTypes = SerializationUtils<List<Type>>.Deserialize(memoryStream);
        Resources.UnloadAsset(textInfo);
        return usedTypes;
      }
      return null;
    }
  }
}
