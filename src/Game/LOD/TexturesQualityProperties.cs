using System;
using UnityEngine;

namespace Game.LOD
{
    /// <summary>
    /// Parameters of graphic quality "texture".
    /// </summary>
    [System.Serializable]
    public class TexturesQualityProperties : QualityProperties
    {
        /// <summary>
        /// How much textures should be reduced in size
        /// </summary>
        public int TextureSizeReduction;
    }
}
