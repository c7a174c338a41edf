/*
 * Pooled object that scatters its child rigidbodies around a point when activated and pushes them
 * outward with a single impulse explosion. It deactivates itself after a given delay. The
 * rigidbodies are collected once in Awake, and the explosion parameters are fixed there rather
 * than serialized.
 */
using System.Collections;
using Game.ObjectCache;
using UnityEngine;

public class PartsForExplosion : CachedObject
{
    Rigidbody[] _parts;

    float _explosionForce;
    float _explosionRadius;
    float _upwardsModifier;

    public void Activate(Vector3 position, float delayToHide)
    {
        transform.position = position;
        Activate();

        for (int i = 0; i < _parts.Length; i++)
        {
            // Each part is placed on a sphere of radius 5 around the point before the impulse, so
            // no part starts exactly at the explosion center.
            _parts[i].transform.position = position + Random.onUnitSphere * 5;
            _parts[i].AddExplosionForce(_explosionForce, position, _explosionRadius, _upwardsModifier, ForceMode.Impulse);
        }

        StartCoroutine(DeactivateCoroutine(delayToHide));
    }

    protected override void Awake()
    {
        base.Awake();
        _parts = GetComponentsInChildren<Rigidbody>();

        // Fixed values: force 10, radius 100, upwards modifier 1.
        _explosionForce = 10;
        _explosionRadius = 100;
        _upwardsModifier = 1;
    }

    IEnumerator DeactivateCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);

        Deactivate();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        _parts = null;
    }
}
