/*
 * Loads quality data from an XML file cached in persistent storage. The embedded
 * "Quality/qm_types" resource supplies the list of types the XML deserializer needs. SaveNew
 * writes the cache file, Clear deletes it, and GetMd5Hash hashes it. Load returns null when the
 * type resource is missing, when the list is empty, when the file does not exist, or when anything
 * throws, and a throw also deletes the cache file.
 */
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Packages.Utils.Scripts;
using UnityEngine;

namespace Game.LOD
{
  public sealed class CachedQualityDataSource : QualityDataSourceBase
  {
    /// <summary>
    /// The value begins with a separator and is appended as is to Application.persistentDataPath.
    /// </summary>
    public const string FilePath = "//server_qm.xml";

    private string CachePath
    {
      get { return Application.persistentDataPath + FilePath; }
    }

    public CachedQualityDataSource()
    {
    }

    public override QualitiesData Load()
    {
      QualitiesData qualitiesData;
      try
      {
        List<System.Type> listTypes;
        TextAsset asset = Resources.Load("Quality/qm_types") as TextAsset;
        if (asset != null)
        {
          using (MemoryStream memoryStream = new MemoryStream(asset.bytes))
            listTypes = SerializationUtils<List<System.Type>>.Deserialize(memoryStream);
        }
        else
          return null;

        if (listTypes.Count > 0 && File.Exists(CachePath))
        {
          using (FileStream fileStream = new FileStream(CachePath, FileMode.Open))
            qualitiesData = SerializationUtils<QualitiesData>.DeserializeXml(fileStream, listTypes.ToArray());
        }
        else
          return null;
      }
      catch (System.Exception)
      {
        // Deleting the unreadable file means the next Load finds no cache instead of failing on
        // the same bad data.
        Clear();
        return null;
      }
      return qualitiesData;
    }

    public override string GetMd5Hash()
    {
      string result;
      // FileMode.Open throws when no cache file exists. The result is the hash bytes as two hex
      // digits each, joined by dashes.
      using (FileStream inputStream = new FileStream(CachePath, FileMode.Open))
        result = System.BitConverter.ToString(MD5.Create().ComputeHash(inputStream));

      return result;
    }

    public void SaveNew(string contents)
    {
      try
      {
        // Write failures are swallowed, so the caller can't tell whether the cache was stored.
        FileUtilities.CreateFile(CachePath, contents);
      }
      catch (System.Exception)
      {
      }
    }

    public void Clear()
    {
      try
      {
        FileUtilities.RemoveFile(CachePath);
      }
      catch (System.Exception)
      {
      }
    }
  }
}
