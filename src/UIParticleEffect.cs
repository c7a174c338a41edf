/*
 * Shows a particle system inside UI: a dedicated camera renders it into a RenderTexture created at
 * Start, and the RawImage displays that texture. SetColor tints the target and its additional
 * systems, and OnDestroy frees the texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIParticleEffect : MonoBehaviour
{
    [SerializeField]
    private RawImage _image;

    [SerializeField]
    private Camera _rtCamera;

    [SerializeField]
    private ParticleSystem _target;

    [SerializeField]
    [Tooltip("They always must be children of target particle system")]
    private ParticleSystem[] _additionalParticleSystems;

    private RenderTexture _rt;

    public void SetColor(Color clr)
    {
        ParticleSystem.MainModule mainModule = _target.main;
        // Only RGB comes from the argument; each system keeps its own start alpha. MainModule is a
        // handle, so assigning startColor through the local copy changes the particle system
        // itself.
        clr.a = mainModule.startColor.color.a;
        mainModule.startColor = clr;

        if (_additionalParticleSystems != null)
        {
            for (int i = 0; i < _additionalParticleSystems.Length; i++)
            {
                mainModule = _additionalParticleSystems[i].main;
                clr.a = mainModule.startColor.color.a;
                mainModule.startColor = clr;
            }
        }
    }

    private void Start()
    {
        // The texture is 1.2 times the image rect, rounded: a 100 by 50 rect gives 120 by 60, with
        // no depth buffer.
        _rt = new RenderTexture(Mathf.RoundToInt((_image.transform as RectTransform).rect.width * 1.2f),
                                Mathf.RoundToInt((_image.transform as RectTransform).rect.height * 1.2f),
                                0,
                                RenderTextureFormat.ARGB32);
        _rtCamera.targetTexture = _rt;
        _image.texture = _rt;

        if (_rtCamera.orthographic)
        {
            // Example: with lossyScale 0.5 on each axis, the orthographic size becomes 2 and the
            // local scale is set to 2 on each axis.
            _rtCamera.orthographicSize = 1f / _target.transform.lossyScale.x;
            _target.transform.localScale = new Vector3(1f / _target.transform.lossyScale.x,
                                                       1f / _target.transform.lossyScale.y,
                                                       1f / _target.transform.lossyScale.z);
        }
    }

    private void OnDestroy()
    {
        // The texture is created in code, so it is released and destroyed here.
        if (_rt != null)
        {
            _rt.Release();
            Destroy(_rt);
        }
    }
}
