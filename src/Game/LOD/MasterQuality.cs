/*
 * A named quality preset holding a list of setting/value pairs. Toggle is excluded from XML
 * serialization, and Name defaults to "Default".
 */
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

namespace Game.LOD
{
    [Serializable]
    public class MasterQuality
    {
        public string Name = "Default";
        public string MinDegradeName;
        public string MaxUpgradeName;
        public int QualityIndex;

        public List<SettingValuePair> Settings = new List<SettingValuePair>();

        [XmlIgnore]
        public bool Toggle = false;
    }
}
