/*
 * Drives a glow colour on a group of mesh renderers that share one material, raising and lowering
 * it over a timed charge cycle. Start takes the first non-null renderer's material, swaps its
 * shader and gives that material to that renderer and to every later non-null one, then shows the
 * minimum charge; with no usable renderer the component disables itself. SetActive(true) records
 * the end time and builds two curve functions, and SetActive(false) resets to the minimum. While
 * enabled, Update works out a charge from the time, writes it to the shader property, and stops
 * itself once the end time passes.
 */
using UnityEngine;

public class ChargeStalkerAntenna : MonoBehaviour
{
    private delegate float Function(float t);

    [SerializeField]
    private MeshRenderer[] _renderers;
    [SerializeField]
    private ParticleSystem[] _chargeAnimations;
    [SerializeField]
    private Shader _shader;

    /// <summary>
    /// Both curves return 0 until GenerateChargingFunctions replaces them.
    /// </summary>
    Function _quadraticFunction = new Function(a => 0f);
    Function _exponentionalFunction = new Function(a => 0f);
    [SerializeField]
    private string _colorModifierShaderPropertyName = "_ColorModifier";
    [SerializeField]
    private Color _color;
    [SerializeField]
    private float _chargeColorMultiplier = 1f;
    [SerializeField]
    private int _minCharge = 1;
    [SerializeField]
    private int _maxCharge = 20;
    private float _currentCharge;
    private float _endTime;
    private float _duration;
    private int _colorModifierID;
    private Material _material;

    void Start()
    {
        for (int i = 0; i < _renderers.Length; i++)
        {
            MeshRenderer renderer = _renderers[i];
            if (renderer != null)
            {
                // The property ID and material are set up only once, from the first non-null
                // renderer.
                _colorModifierID = Shader.PropertyToID(_colorModifierShaderPropertyName);
                _material = renderer.material;
                _material.shader = _shader;
                renderer.sharedMaterial = _material;
                // Moves past the renderer just handled so the inner loop finishes the rest of the
                // array; the return below then ends the outer loop.
                i++;
                for (; i < _renderers.Length; i++)
                {
                    renderer = _renderers[i];
                    if (renderer != null)
                    {
                        renderer.sharedMaterial = _material;
                    }
                }
                _currentCharge = _minCharge;
                SetMaterialChargeValue(_currentCharge);
                return;
            }
        }
        // No non-null renderer was found, so there is no material to drive and Update must not
        // run.
        enabled = false;

    }

    private void OnDestroy()
    {
        _material = null;
        _renderers = null;
        _shader = null;
        _chargeAnimations = null;
        _colorModifierShaderPropertyName = null;
    }

    void Update()
    {
        if (!enabled)
        {
            return;
        }

        _currentCharge = EvaluateChargeValue(Time.time);

        SetMaterialChargeValue(_currentCharge);
        // SetActive(false) turns the component off and resets the material to the minimum charge.
        if (Time.time > _endTime)
        {
            SetActive(false);
        }
    }

    public void SetActive(bool active, float duration = 1f)
    {
        // Enabling the component is what lets Update run the cycle.
        enabled = active;
        SetAnimationsState(active);
        _duration = duration;
        if (!active)
        {
            _currentCharge = _minCharge;
            SetMaterialChargeValue(_currentCharge);
        }
        else
        {
            _endTime = Time.time + duration;
            GenerateChargingFunctions(duration);
        }

    }

    void GenerateChargingFunctions(float duration)
    {
        _quadraticFunction = new Function(t =>
        {
            // The downward parabola peaks at _maxCharge when t = duration/2. With min 1, max 20
            // and duration 2: a = -1/-19 ≈ 0.0526, so t = 1 gives 20 and t = 2 gives -1/0.0526 +
            // 20 = 1, back at _minCharge.
            float a = (-1f * duration * duration * 0.25f) / (_minCharge - _maxCharge);
            return -(((t - (duration * 0.5f)) * ((t - (duration * 0.5f))))) / a + _maxCharge;
        });
        _exponentionalFunction = new Function(t =>
        {
            // The factor is chosen so that a·2^(duration/2) − 1 = _maxCharge, so this curve meets
            // the parabola's peak at mid-cycle. With max 20 and duration 2: a = 10.5, t = 1 gives
            // 20, and t = 0 gives 9.5.
            float a = (_maxCharge + 1) / Mathf.Pow(2f, duration / 2f);
            return a * Mathf.Pow(2f, t) - 1f;
        });
    }

    float EvaluateChargeValue(float time)
    {
        // Elapsed time since the cycle started, because _endTime − _duration is the start. With
        // duration 2, end 12 and time 11: t = 2 − 1 = 1.
        float t = _duration - (_endTime - time);
        // The first half of the cycle rises along the exponential and the second half falls along
        // the parabola.
        return t < _duration / 2f ? _exponentionalFunction(t) : _quadraticFunction(t);
    }

    void SetMaterialChargeValue(float chargeValue)
    {
        float charge = chargeValue * _chargeColorMultiplier;
        // Each RGB channel is scaled by charge × _chargeColorMultiplier, and alpha stays 1.
        _material.SetVector(_colorModifierID, new Vector4(charge * _color.r, charge * _color.g, charge * _color.b, 1f));
    }

    void SetAnimationsState(bool state)
    {
        for (int i = 0; i < _chargeAnimations.Length; i++)
        {
            ParticleSystem particleSystem = _chargeAnimations[i];
            // Null entries and systems whose GameObject is inactive in the hierarchy are left
            // alone.
            if (null == particleSystem || !particleSystem.gameObject.activeInHierarchy)
            {
                continue;
            }
            if (state)
            {
                particleSystem.Play();
            }
            else
            {
                particleSystem.Stop();
            }
        }
    }
}
