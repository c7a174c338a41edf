/*
 * Keeps one ParticleSystem instance per prefab. Each is created on its first request and shared by
 * every caller that asks with the same prefab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.ParticleEffects
{
    public class ParticleEffectManager : MonoBehaviour
    {
        private Dictionary<GameObject, ParticleSystem> _particleSystems;

        private static ParticleEffectManager _instance = null;
        public static ParticleEffectManager instance {
            get
            {
                // AddComponent runs Awake, which assigns _instance and creates the dictionary
                // before the getter returns.
                if (_instance == null)
                {
                    _instance = new GameObject("ParticleEffectManager").AddComponent<ParticleEffectManager>();
                }
                return _instance;
            }
        }


        public ParticleSystem GetParticleSystem(GameObject prefab)
        {
            ParticleSystem particleSystem;
            if (!_particleSystems.TryGetValue(prefab, out particleSystem))
            {
                // Instantiates only once. Every later request for this prefab returns the same
                // system, so all emitters using it emit into one shared system.
                particleSystem = Instantiate(prefab).GetComponent<ParticleSystem>();
                _particleSystems.Add(prefab, particleSystem);
            }

            return particleSystem;
        }

        void Awake()
        {
            _particleSystems = new Dictionary<GameObject, ParticleSystem>();
            _instance = this;
        }

        void OnDestroy()
        {
            _particleSystems = null;
            _instance = null;
        }
    }
}
