/*
 * On each enable, collects CustomHalo components, from the whole scene when IsGlobal is set or
 * else from this object's children, and emits one particle per halo with its position, color and
 * size. Particles are placed once, so halos that move or appear later are not reflected until the
 * component is enabled again.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class CustomHaloController : MonoBehaviour
{
    public bool IsGlobal;

    private ParticleSystem _particleSystem;
    private CustomHalo[] _customHaloComponents;
    
    private void CollectComponents()
    {
        if (IsGlobal)
        {
            _customHaloComponents = FindObjectsOfType<CustomHalo>();
        }
        else
        {
            _customHaloComponents = GetComponentsInChildren<CustomHalo>();
        }
    }

    private void SetParticles()
    {
        // Clearing first drops the previous enable's particles, so re-enabling does not stack
        // duplicates.
        _particleSystem.Clear();

        if (_customHaloComponents.Length <= 0)
        {
            return;
        }

        var para = new ParticleSystem.EmitParams();
        for (var i = 0; i < _customHaloComponents.Length; i++)
        {
            para.position = _customHaloComponents[i].transform.position;
            para.startColor = _customHaloComponents[i].Color;
            para.startSize = _customHaloComponents[i].Size;
            // A float.MaxValue lifetime keeps each halo particle alive indefinitely.
            para.startLifetime = float.MaxValue;
            _particleSystem.Emit(para, 1);
        }
    }

    private void OnEnable()
    {
        _particleSystem = GetComponent<ParticleSystem>();

        CollectComponents();
        SetParticles();
    }

}
