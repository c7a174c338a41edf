/*
 * Texture quality setting. The default level applies no texture size reduction. Applying any level
 * first runs the base class's Apply and then sets Unity's global texture limit from
 * TextureSizeReduction.
 */
using System;
using UnityEngine;

namespace Game.LOD
{
    [Serializable]
    public class TexturesQuality : SerializableQuality
    {
        public TexturesQuality() { }
        
        protected override QualityProperties CreateDefault()
        {
            return new TexturesQualityProperties
            {
                Level = "Default",
                TextureSizeReduction = 0
            };
        }

        protected override void Apply(QualityProperties setting, bool resetQualityIndexDiff = true)
        {
            base.Apply(setting, resetQualityIndexDiff);
            var texturesQualityProperties = setting as TexturesQualityProperties;
            // Unity halves texture resolution once per step of masterTextureLimit, so 0 keeps
            // full-size textures and 1 uses half-size ones.
            QualitySettings.masterTextureLimit = texturesQualityProperties.TextureSizeReduction;
        }
    }
}
