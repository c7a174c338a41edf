/*
 * Defines the base record for one quality level, the type-and-level pair listed by a master
 * preset, and a lookup that returns the level a list gives for a type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using Game.LOD;

namespace Game.LOD
{
    [Serializable]
    public class QualityProperties
    {
        /// <summary>
        /// SerializableQuality steps between levels by this index and bounds it by Init's min and
        /// max.
        /// </summary>
        public int QualityIndex; //!< the index of current settings
        public string Level = "Default";


    }
    /// <summary>
    /// ключ (EffectQualityTypeName) - полное имя класса SerializableQuality
    /// 
    /// значение (EffectQualityLevel) - ключ (строка, имя) группы настроек 
    /// </summary>
    [Serializable]
    public class SettingValuePair
    {
        public string EffectQualityTypeName;
        public string EffectQualityLevel = "Default";
    }

    public static class SettingsValuePairListExtensions
    {
        /// <summary>
        /// Returns the level of the first pair with a matching type name; a null list or no match
        /// returns defaultLevel unchanged.
        /// </summary>
        public static string FindQualityLevel(this List<SettingValuePair> list, string qualityType, string defaultLevel)
        {
            if (list != null)
            {
                SettingValuePair valuePair = list.FirstOrDefault(x => x.EffectQualityTypeName == qualityType);
                if (valuePair != null)
                    return valuePair.EffectQualityLevel;
            }
            return defaultLevel;
        }
    }
}
