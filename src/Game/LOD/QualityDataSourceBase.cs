/*
 * Abstract source that loads QualitiesData and reports an MD5 hash string.
 */
using System.Xml.Serialization;
using UnityEngine;
using System.Security.Cryptography;

namespace Game.LOD
{
    public abstract class QualityDataSourceBase
    {
        public abstract QualitiesData Load();

        public abstract string GetMd5Hash();
    }


}
