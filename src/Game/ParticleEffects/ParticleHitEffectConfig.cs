/*
 * Configures hit effects and emits them by writing particles directly into shared ParticleSystems.
 * Require prepares an asset once: it starts static camera tracking, scales the LOD distances,
 * binds each emitter to a system from ParticleEffectManager and subscribes to quality mail. Emit
 * culls the hit against the camera frustum, picks a LOD by quality index and distance, and has its
 * emitters spray random, forward and directional particles. Quality changes rescale each emitter's
 * random particle count; particles are also filtered by maxQualityLevel.
 */
using System;
using Game.Camera;
using Game.Core;
using Game.LOD;
using Game.Mail;
using Game.Utils;
using UnityEngine;

namespace Game.ParticleEffects
{
    /// <summary>
    /// Each setting is a minimum plus a range; SetupParticle uses the minimum plus the range times
    /// a random value.
    /// </summary>
    [Serializable]
    public class Particle
    {
        public float offsetMin;
        public float offsetRange;
        public float speedMin;
        public float speedRange;
        public float startRotationMin;
        public float startRotationRange;
        public float sizeMin;
        public float sizeRange;
        public float lifetimeMin;
        public float lifetimeRange;
        public Color32 color;
    }

    /// <summary>
    /// The static state is shared by every emitter. All emission writes into one reused particle
    /// struct and one set of rolling random values.
    /// </summary>
    public class ParticleEmitter
    {
        protected static ParticleSystem.Particle emitterParticle;
        /// <summary>
        /// These four values act as a shift queue. Each particle uses them for offset, speed,
        /// rotation and size, then shifts them down one place.
        /// </summary>
        protected static float randomValue0;
        protected static float randomValue1;
        protected static float randomValue2;
        protected static float randomValue3;

        /// <summary>
        /// The particle sits along dir at its offset and moves along dir, so the length of dir
        /// scales both the offset and the speed.
        /// </summary>
        protected static void SetupParticle(ref Vector3 pos, ref Vector3 dir, Particle particle)
        {
            emitterParticle.position = pos + dir * (particle.offsetMin + particle.offsetRange * randomValue0);
            float rval = randomValue1;
            randomValue0 = rval;
            emitterParticle.velocity = dir * (particle.speedMin + particle.speedRange * rval);
            rval = randomValue2;
            randomValue1 = rval;
            emitterParticle.rotation = particle.startRotationMin + particle.startRotationRange * rval;
            rval = randomValue3;
            randomValue2 = rval;
            emitterParticle.startSize = particle.sizeMin + particle.sizeRange * rval;
            emitterParticle.startColor = particle.color;
            // This is the only fresh random draw per particle, and it also becomes the particle's
            // seed. The value drawn for particle 1 sets that particle's lifetime, then particle
            // 2's size, particle 3's rotation, particle 4's speed and particle 5's offset.
            uint rnd = Game.Utils.Rand.instance.uintValue;
            rval = Game.Utils.Rand.GetFloatValue(rnd);
            randomValue3 = rval;
            emitterParticle.randomSeed = rnd;
            float lifetime = particle.lifetimeMin + particle.lifetimeRange * rval;
            emitterParticle.remainingLifetime = lifetime;
            emitterParticle.startLifetime = lifetime;
        }


    }

    public class ParticleHitEffectConfig:
        ScriptableObject,
        IMailSubscriber<QualityChangedMail>
    {
        [NonSerialized]
        private ParticlesQualityProperties _props;

        [Serializable]
        public class Particle:Game.ParticleEffects.Particle
        {
            /// <summary>
            /// A particle is emitted only while the current quality level is at or below this
            /// value. The default keeps it at every level.
            /// </summary>
            public int maxQualityLevel = Int32.MaxValue;
        }

        [Serializable]
        public class DirectionParticles
        {
            /// <summary>
            /// The components weight the left, up and normal axes built in Emit, in that order. The
            /// result is not normalized.
            /// </summary>
            public Vector3 direction;
            public Particle[] particles;
        }

        [Serializable]
        public class Emitter: ParticleEmitter
        {
            [SerializeField]
            private GameObject _emitterPrefab;
            
            /// <summary>
            /// Unity does not serialize this private field, so it stays empty until Init binds the
            /// shared system for _emitterPrefab.
            /// </summary>
            private ParticleSystem _emitter;

            [SerializeField]
            private int _randomCountMin;
            [SerializeField]
            private int _randomCountRange;
            [SerializeField]
            private float _randomOffsetMin;
            [SerializeField]
            private float _randomOffsetRange;
            [SerializeField]
            private float _randomSpeedMin;
            [SerializeField]
            private float _randomSpeedRange;
            [SerializeField]
            private float _randomStartRotationMin;
            [SerializeField]
            private float _randomStartRotationRange;
            [SerializeField]
            private float _randomSizeMin;
            [SerializeField]
            private float _randomSizeRange;
            [SerializeField]
            private float _randomLifetimeMin;
            [SerializeField]
            private float _randomLifetimeRange;
            [SerializeField]
            private Color32 _randomColor;

            [SerializeField]
            private float _randomParticlesDispersion;

            /// <summary>
            /// Indexed by quality level minus one; see QualityLevelChanged.
            /// </summary>
            [SerializeField]
            private float[] _qualityRandomCountFactors;

            [SerializeField]
            private float _particlesDispersion;
            [SerializeField]
            private Particle[] _particles;

            [SerializeField]
            private DirectionParticles[] _directionParticles;

            /// <summary>
            /// These hold the authored counts from the first quality change. Later changes scale
            /// from them instead of compounding.
            /// </summary>
            [NonSerialized]
            private bool _baseCountsStored;
            [NonSerialized]
            private int _baseRandomCountMin;
            [NonSerialized]
            private int _baseRandomCountRange;

            /// <summary>
            /// Returns true only when it has just fetched a system. Unity's == treats a destroyed
            /// system as null, so a destroyed system is fetched again.
            /// </summary>
            public bool Init()
            {
                if (_emitter != null)
                    return false;
                _emitter = ParticleEffectManager.instance.GetParticleSystem(_emitterPrefab);
                return true;
            }

            public bool hasDirectionalParticles { get { return _directionParticles.Length > 0; } }

            /// <summary>
            /// The overloads emit random, then forward, then, when given the perpendicular axes,
            /// directional particles. They share the static random queue, so this order decides
            /// which values each group gets.
            /// </summary>
            public void Emit(ref Vector3 pos, ref Vector3 normal, int qualityLevel)
            {
                EmitRandomParticles(ref pos, ref normal);
                EmitForward(ref pos, ref normal, qualityLevel);
            }

            public void Emit(ref Vector3 pos, ref Vector3 normal, int qualityLevel, ref Vector3 leftPerpendicular, ref Vector3 upPerpendicular)
            {
                EmitRandomParticles(ref pos, ref normal);
                EmitForward(ref pos, ref normal, qualityLevel);
                EmitDirectionalParticles(ref pos, ref normal, qualityLevel, ref leftPerpendicular, ref upPerpendicular);
            }

            private void EmitRandomParticles(ref Vector3 pos, ref Vector3 normal)
            {
                int randomCount = _randomCountMin;
                int randomRange = _randomCountRange;
                // Skips when the authored count and range sum to zero or less. Otherwise the
                // do-while below emits at least one particle, even if the computed count is not
                // positive.
                if (randomCount + randomRange > 0)
                {
                    float particlesDispersionHalf = _randomParticlesDispersion*0.5f;
                    emitterParticle.startColor = _randomColor;
                    Game.Utils.Rand rand = Game.Utils.Rand.instance;
                    // The product is truncated. For example, min 4, range 6 and a floatValue of
                    // 0.5 give 4 + 3 = 7 particles.
                    randomCount += (int) (randomRange * rand.floatValue);
                    do
                    {
                        // Each normal component is shifted by floatValue times the dispersion,
                        // minus half of it. For floatValue between 0 and 1, the shift stays within
                        // half the dispersion either way before normalizing.
                        Vector3 randomDir = new Vector3(
                                normal.x + rand.floatValue * _randomParticlesDispersion - particlesDispersionHalf,
                                normal.y + rand.floatValue * _randomParticlesDispersion - particlesDispersionHalf,
                                normal.z + rand.floatValue * _randomParticlesDispersion - particlesDispersionHalf
                                );
                        randomDir.Normalize();

                        // Uses the same rolling queue as SetupParticle, but with this emitter's
                        // random settings; _randomColor was set once before the loop.
                        emitterParticle.position = pos + randomDir*(_randomOffsetMin + _randomOffsetRange*randomValue0);
                        float rval = randomValue1;
                        randomValue0 = rval;
                        emitterParticle.velocity = randomDir*(_randomSpeedMin + rval*_randomSpeedRange);
                        rval = randomValue2;
                        randomValue1 = rval;
                        emitterParticle.rotation = _randomStartRotationMin + rval*_randomStartRotationRange;
                        rval = randomValue3;
                        randomValue2 = rval;
                        emitterParticle.startSize = _randomSizeMin + rval * _randomSizeRange;
                        uint rnd = rand.uintValue;
                        rval = Game.Utils.Rand.GetFloatValue(rnd);
                        randomValue3 = rval;
                        emitterParticle.randomSeed = rnd;
                        float lifetime = _randomLifetimeMin + _randomLifetimeRange*rval;
                        emitterParticle.remainingLifetime = lifetime;
                        emitterParticle.startLifetime = lifetime;
                        _emitter.Emit(emitterParticle);
                    }
                    while (--randomCount > 0);
                }
            }

            private void EmitForward(ref Vector3 pos, ref Vector3 normal, int qualityLevel)
            {
                // Each forward particle is tested against qualityLevel on its own and gets its own
                // dispersed direction.
                int particleCount = _particles.Length;
                if (0 < particleCount)
                {
                    float pDispHalf = _particlesDispersion * 0.5f;
                    Game.Utils.Rand rand = Game.Utils.Rand.instance;
                    int index = 0;
                    do
                    {
                        var particle = _particles[index];
                        if (qualityLevel <= particle.maxQualityLevel)
                        {
                            Vector3 dir = new Vector3(
                                normal.x + rand.floatValue * _particlesDispersion - pDispHalf,
                                normal.y + rand.floatValue * _particlesDispersion - pDispHalf,
                                normal.z + rand.floatValue * _particlesDispersion - pDispHalf
                                );
                            dir.Normalize();
                            SetupParticle(ref pos, ref dir, particle);
                            _emitter.Emit(emitterParticle);
                        }
                    }
                    while (++index != particleCount);
                }
            }

            private void EmitDirectionalParticles(ref Vector3 pos, ref Vector3 normal, int qualityLevel, ref Vector3 leftPerpendicular, ref Vector3 upPerpendicular)
            {
                for (int i = 0; i < _directionParticles.Length; ++i)
                {
                    var directionalParticles = _directionParticles[i];
                    // Not normalized, so the authored direction's length scales the offset and
                    // speed of these particles.
                    Vector3 dir = leftPerpendicular * directionalParticles.direction.x
                                  + upPerpendicular * directionalParticles.direction.y
                                  + normal * directionalParticles.direction.z;
                    Emit(ref pos, ref dir, directionalParticles.particles, qualityLevel);
                }
            }

            private void Emit(ref Vector3 pos, ref Vector3 dir, Particle[] particles, int qualityLevel)
            {
                for (int i = 0; i < particles.Length; ++i )
                {
                    if (qualityLevel <= particles[i].maxQualityLevel)
                    {
                        SetupParticle(ref pos, ref dir, particles[i]);
                        _emitter.Emit(emitterParticle);
                    }
                }
            }



            public void QualityLevelChanged(int newLevel)
            {
                // Example with factors 0.5 and 1: level 1 uses index 0 (factor 0.5), level 3
                // clamps to index 1, and level 0 gives -1 and keeps factor 1. An empty array also
                // ends at -1.
                if (_qualityRandomCountFactors.Length <= (newLevel = newLevel - 1))
                    newLevel = _qualityRandomCountFactors.Length - 1;
                float factor = 1;
                if (0 <= newLevel)
                    factor = _qualityRandomCountFactors[newLevel];
                if (!_baseCountsStored)
                {
                    _baseCountsStored = true;
                    _baseRandomCountMin = _randomCountMin;
                    _baseRandomCountRange = _randomCountRange;
                }
                // Truncates, so a base minimum of 5 with factor 0.5 gives 2.
                _randomCountMin = (int)(_baseRandomCountMin * factor);
                _randomCountRange = (int)(_baseRandomCountRange * factor);
            }
        }

        [Serializable]
        public class EffectLOD
        {
            /// <summary>
            /// Compared in Emit against the hit's depth along the camera direction, after Require
            /// has scaled it.
            /// </summary>
            public float maxDistance;
            public Emitter[] emitters;
        }

        [SerializeField]
        private EffectLOD[] _effectLODs;
        [SerializeField]
        private float _size;


        [NonSerialized] 
        private bool _isInitialized;

        [NonSerialized]
        private bool _emittersHasDirectionalParticles;

        /// <summary>
        /// Static, so camera tracking is shared by all config assets and set up by the first
        /// Require.
        /// </summary>
        private static bool _isCameraMonitoringInitialized;
        private static CameraFrustum _cameraFrustum;

        private static Vector3 _leftPerpendicular;

        private static Vector3 _upPerpendicular;

        /// <summary>
        /// Quality mail whose properties are of another type is ignored.
        /// </summary>
        public void MailReceived(QualityChangedMail mail)
        {
            ParticlesQualityProperties props = mail.props as ParticlesQualityProperties;
            if (props != null)
            {
                _props = props;
                QualityLevelChanged();
            }
        }

        /// <summary>
        /// Must run before Emit, which reads _props and the static frustum set here.
        /// </summary>
        public void Require()
        {
            if (!_isInitialized)
            {
                _isInitialized = true;
                if (!_isCameraMonitoringInitialized)
                {
                    _isCameraMonitoringInitialized = true;
                    CameraController.InstanceChangedEvent += OnCameraControllerChange;
                    OnCameraControllerChange(CameraController.instance);
                }
                
                for (int i = 0; i < _effectLODs.Length; ++i)
                {
                    EffectLOD lod = _effectLODs[i];
                    // Scaled in place on the asset, so this branch must run only once per loaded
                    // instance; _isInitialized guards it.
                    lod.maxDistance *= 0.577350269f;
                    for(int j = 0; j < lod.emitters.Length; ++j)
                    {
                        Emitter emitter = lod.emitters[j];
                        emitter.Init();
                        if (emitter.hasDirectionalParticles)
                            _emittersHasDirectionalParticles = true;
                    }
                }

                // The initial quality comes from the quality service; later changes arrive through
                // MailReceived.
                _props = ApplicationContext.QualityService.GetQualityProperties<ParticlesQualityProperties>();
                MailMessenger.Subscribe(this);

                QualityLevelChanged();
                // Stores the negative size so Emit can compare signed plane distances directly. A
                // hit is dropped once it lies more than the authored size on the negative side of
                // any plane.
                _size = -_size;
            }
            else
            {
                // Later calls re-bind emitters whose system was destroyed, and stop at the first
                // emitter that still has one.
                for (int i = 0; i < _effectLODs.Length; ++i)
                {
                    Emitter[] emitters = _effectLODs[i].emitters;
                    for (int j = 0; j < emitters.Length; ++j)
                    {
                        if (!emitters[j].Init())
                            return;
                    }
                }
            }
        }

        public void Emit(ref Vector3 pos, ref Vector3 normal)
        {
            float size = _size;
            // The side planes are tested with only the x and z components of their normals,
            // ignoring height. The top and bottom planes use the full distance.
            Vector3 normal4Distance = _cameraFrustum.leftFrustumPlane.normal;
            if (normal4Distance.x*pos.x + normal4Distance.z*pos.z + _cameraFrustum.leftFrustumPlane.distance < size)
                return;
            normal4Distance = _cameraFrustum.rightFrustumPlane.normal;
            if (normal4Distance.x*pos.x + normal4Distance.z*pos.z + _cameraFrustum.rightFrustumPlane.distance < size)
                return;
            if (_cameraFrustum.bottomFrustumPlane.GetDistanceToPoint(pos) < size)
                return;
            if (_cameraFrustum.topFrustumPlane.GetDistanceToPoint(pos) < size)
                return;

            // Depth along the camera's FOV-scaled direction vector, compared with each LOD's
            // maxDistance.
            float zDist = Vector3.Dot(pos - _cameraFrustum.cameraPosition, _cameraFrustum.fovScaledCameraDirection);

            // Starts at the LOD matching the quality index, clamped to the last LOD. For example,
            // three LODs and effectQuality 1 try LOD 1 and then LOD 2; a hit beyond both emits
            // nothing.
            int qualityIndex = Mathf.Min(_effectLODs.Length - 1, _props.effectQuality);
            for (int i = qualityIndex; i < _effectLODs.Length; i++)
            {
                EffectLOD lod = _effectLODs[i];
                if (zDist < lod.maxDistance)
                {
                    // If any emitter of any LOD has directional particles, every emitter uses the
                    // overload with axes; emitters without directional particles loop over an
                    // empty array.
                    if (_emittersHasDirectionalParticles)
                    {
                        // The axes are built fresh for each hit from its normal. A normal parallel
                        // to Vector3.up gives a zero cross product, which Normalize leaves at
                        // zero.
                        _leftPerpendicular = Vector3.Cross(normal, Vector3.up);
                        _leftPerpendicular.Normalize();
                        _upPerpendicular = Vector3.Cross(normal, _leftPerpendicular);
                        Emitter[] emitters = lod.emitters;
                        for (int j = 0; j < emitters.Length; ++j)
                            emitters[j].Emit(ref pos, ref normal, _props.effectQuality, ref _leftPerpendicular, ref _upPerpendicular);
                    }
                    else
                    {
                        Emitter[] emitters = lod.emitters;
                        for (int j = 0; j < emitters.Length; ++j)
                            emitters[j].Emit(ref pos, ref normal, _props.effectQuality);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Passes the level to every emitter of every LOD, including LODs not currently chosen.
        /// </summary>
        protected virtual void QualityLevelChanged()
        {
            for (int i = 0; i < _effectLODs.Length; ++i)
            {
                Emitter[] emitters = _effectLODs[i].emitters;
                for (int j = 0; j < emitters.Length; ++j)
                {
                    emitters[j].QualityLevelChanged(_props.effectQuality);
                }
            }
        }

        private static void OnCameraControllerChange(ICameraController cameraController)
        {
            // Falls back to the main camera when no controller is given. A camera without a
            // CameraFrustum leaves the frustum null.
            UnityEngine.Camera camera = cameraController != null ? cameraController.camera : UnityEngine.Camera.main;
            if (camera != null)
                _cameraFrustum = camera.GetComponent<CameraFrustum>();
            else
                _cameraFrustum = null;
        }
    }
}
