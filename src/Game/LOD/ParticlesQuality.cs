/*
 * Particle quality settings. Their default properties set effectQuality to 3.
 */
using System;

namespace Game.LOD
{
    [Serializable]
    public class ParticlesQualityProperties : QualityProperties
    {
        public int effectQuality;
    }

    [Serializable]
    public class ParticlesQuality : SerializableQuality
    {
        protected override QualityProperties CreateDefault()
        {
            return new ParticlesQualityProperties()
            {
                effectQuality = 3,
            };
        }
    }
}
