/*
 * Root container for quality configuration. It holds the FPS limits, the switch cooldown, the
 * per-area settings, the named presets and the device mappers for iOS and Android. The constructor
 * fills every collection and mapper, so a new instance has none null. FormatVersion is left at 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.LOD
{
    [System.Serializable]
    public class QualitiesData : IPublicQualitiesData
    {
        public QualitiesData()
        {
            // Defaults: a 20–29 FPS window and a 10-second cooldown between quality switches.
            this.MinFps = 20;
            this.MaxFps = 29;
            this.QualitySwitchCooldown = 10.0f;
            this.Settings = new List<SerializableQuality>();
            this.ClientProps = new ClientProps();
            this.Qualities = new List<MasterQuality>();
            this.IOSDevicesMapper = new IOSDeviceToQualityMapper();
            this.AndroidDevicesMapper = new AndroidDeviceToQualityMapper();
        }

        public int FormatVersion { get; set; }
        public float MinFps { get; set; }
        public float MaxFps { get; set; }
        public float QualitySwitchCooldown { get; set; }
        public ClientProps ClientProps { get; set; }
        public List<SerializableQuality> Settings { get; set; }
        public List<MasterQuality> Qualities { get; set; }

        public IOSDeviceToQualityMapper IOSDevicesMapper { get; set; }
        public AndroidDeviceToQualityMapper AndroidDevicesMapper { get; set; }

    }
}
