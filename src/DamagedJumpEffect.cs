/*
 * Play bursts 50 sparks at once and starts continuous smoke emission, which nothing here turns
 * off.
 */
using UnityEngine;

public class DamagedJumpEffect : MonoBehaviour
{
    public ParticleSystem sparkEmitter;
	public ParticleSystem smokeEmitter;
			
	public void Play() {
        sparkEmitter.Emit(50);
        ParticleSystem.EmissionModule emission = smokeEmitter.emission;
        emission.enabled = true;
        smokeEmitter.Play();
	}
}
