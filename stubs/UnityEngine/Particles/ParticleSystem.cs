// Stand-in for the Unity engine (UnityEngine): ParticleSystem with its Particle, EmitParams, main and
// emission modules, MinMaxGradient, ParticleCollisionEvent and ParticleSystemStopBehavior. The system
// holds the particles emitted into it and simulates them each frame while its object is active (a
// particle moves by its velocity and dies when its lifetime runs out); nothing draws them, and
// nothing collides.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        readonly List<Particle> _particles = new List<Particle>();
        bool _playing;
        bool _emissionEnabled = true;
        bool _simulating;

        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;

        public bool isPlaying { get { return _playing; } }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            // Only marks the system as playing. Nothing here emits on its own, so particles appear
            // only through Emit or SetParticles, unlike Unity, which emits at the emission
            // module's rate while playing.
            _playing = true;
            if (withChildren)
                ForChildren(system => system.Play(false));
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren)
        {
            Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            _playing = false;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                _particles.Clear();
            if (withChildren)
                ForChildren(system => system.Stop(false, stopBehavior));
        }

        public void Clear()
        {
            _particles.Clear();
        }

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++)
                _particles.Add(NewParticle());
            Simulated();
        }

        public void Emit(Particle particle)
        {
            _particles.Add(particle);
            Simulated();
        }

        public void Emit(EmitParams emitParams, int count)
        {
            for (int i = 0; i < count; i++)
            {
                Particle particle = NewParticle();
                if (emitParams.positionSet)
                    particle.position = emitParams.position;
                if (emitParams.velocitySet)
                    particle.velocity = emitParams.velocity;
                if (emitParams.startLifetimeSet)
                {
                    particle.startLifetime = emitParams.startLifetime;
                    particle.remainingLifetime = emitParams.startLifetime;
                }
                if (emitParams.startSizeSet)
                    particle.startSize = emitParams.startSize;
                if (emitParams.startColorSet)
                    particle.startColor = emitParams.startColor;
                if (emitParams.randomSeedSet)
                    particle.randomSeed = emitParams.randomSeed;
                _particles.Add(particle);
            }
            Simulated();
        }

        public int GetParticles(Particle[] particles)
        {
            int count = System.Math.Min(particles.Length, _particles.Count);
            _particles.CopyTo(0, particles, 0, count);
            return count;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            _particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++)
                _particles.Add(particles[i]);
            Simulated();
        }

        // Simulates the particles at the start of the next frame, while any are alive.
        void Simulated()
        {
            if (_simulating || _particles.Count == 0)
                return;
            _simulating = true;
            EngineLoop.AtFrameStart(Simulate);
        }

        void Simulate()
        {
            _simulating = false;
            if (this == null)
                return;
            if (gameObject.activeInHierarchy)
            {
                float dt = Time.deltaTime;
                for (int i = _particles.Count - 1; i >= 0; i--)
                {
                    Particle particle = _particles[i];
                    particle.remainingLifetime -= dt;
                    particle.position += particle.velocity * dt;
                    if (particle.remainingLifetime <= 0f)
                        _particles.RemoveAt(i);
                    else
                        _particles[i] = particle;
                }
            }
            Simulated();
        }

        public int GetCollisionEvents(GameObject go, ParticleCollisionEvent[] collisionEvents)
        {
            // Always 0, and the array is left untouched; Unity fills it with the particles'
            // collisions with that object.
            return 0;
        }

        Particle NewParticle()
        {
            var particle = new Particle();
            particle.position = transform.position;
            // Every particle starts at the object's position and heads along its forward axis at
            // startSpeed; Unity spreads them by the shape module, a cone by default.
            particle.velocity = transform.forward * startSpeed;
            particle.startLifetime = startLifetime;
            particle.remainingLifetime = startLifetime;
            particle.startSize = startSize;
            particle.startColor = startColor;
            particle.randomSeed = (uint)Random.Range(0, int.MaxValue);
            return particle;
        }

        void ForChildren(System.Action<ParticleSystem> action)
        {
            foreach (var system in GetComponentsInChildren<ParticleSystem>())
            {
                if (system != this)
                    action(system);
            }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float rotation { get; set; }
            public float startLifetime { get; set; }
            public float remainingLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public uint randomSeed { get; set; }
        }

        public struct EmitParams
        {
            internal bool positionSet, velocitySet, startLifetimeSet, startSizeSet, startColorSet, randomSeedSet;
            Vector3 _position, _velocity;
            float _startLifetime, _startSize;
            Color32 _startColor;
            uint _randomSeed;

            public Vector3 position { get { return _position; } set { _position = value; positionSet = true; } }
            public Vector3 velocity { get { return _velocity; } set { _velocity = value; velocitySet = true; } }
            public float startLifetime { get { return _startLifetime; } set { _startLifetime = value; startLifetimeSet = true; } }
            public float startSize { get { return _startSize; } set { _startSize = value; startSizeSet = true; } }
            public Color32 startColor { get { return _startColor; } set { _startColor = value; startColorSet = true; } }
            public uint randomSeed { get { return _randomSeed; } set { _randomSeed = value; randomSeedSet = true; } }
        }

        public struct MainModule
        {
            readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public MinMaxGradient startColor
            {
                get { return _system.startColor; }
                set { _system.startColor = value.color; }
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get { return _system._emissionEnabled; }
                // The flag is stored but never read, so turning emission off changes nothing here;
                // in Unity it stops the rate-driven emission.
                set { _system._emissionEnabled = value; }
            }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 velocity { get; internal set; }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }
}
