/*
 * Stress test that prepares a particle hit effect config once, then emits a thousand upward-facing
 * hits every frame.
 */
using Game.ParticleEffects;
using UnityEngine;

public class HitEffectTest : MonoBehaviour {
    public ParticleHitEffectConfig hitEffectConfig;

    void Start() {
        hitEffectConfig.Require();
    }

    void Update() {
        var position = new Vector3(0, 0, 30);
        var normal = new Vector3(0, 1, 0);

        for (var i = 0; i < 1000; i++)
        {
            // x and z are drawn from -1000 to 1000 while y stays 0, so hits spread over a
            // 2000-unit square.
            position.x = UnityEngine.Random.Range(-1000f, 1000f);
            position.z = UnityEngine.Random.Range(-1000f, 1000f);
            hitEffectConfig.Emit(ref position, ref normal);
        }
    }
}
