/*
 * Animates a shine line across a RawImage by moving the _ShineLinePos shader value down from
 * EffectEdges.x each frame while running; running starts as true, so the effect plays from Start.
 */
using UnityEngine;

public class ShininessEffectPlayer : MonoBehaviour
{
    public  UnityEngine.UI.RawImage img;
    public  Material mat;
    public float EffectSpeed = 4f;

    private Vector2 EffectEdges = new Vector2(2f, -2f);
    private float _shineLinePos;

    [SerializeField]
    private bool _isRunning = true;

    public void PlayEffect()
    {
        _shineLinePos = EffectEdges.x;
        _isRunning = true;
    }

    public void StopEffect()
    {
        _isRunning = false;
    }

    private void Start()
    {
        _shineLinePos = EffectEdges.x;
        img.texture = Texture2D.whiteTexture;
        // Only the shader of mat is reused; its other property values are not copied into the new
        // material.
        img.material = new Material(mat.shader);
        img.materialForRendering.SetFloat("_ShineLinePos", _shineLinePos);
    }

    private void Update()
    {
        if (!_isRunning)
            return;

        // With EffectSpeed 4 the line moves 4 units per second, from 2 to -2 in one second, and
        // keeps going until StopEffect; PlayEffect resets it to 2.
        _shineLinePos -= Time.deltaTime * EffectSpeed;
        img.materialForRendering.SetFloat("_ShineLinePos", _shineLinePos);
    }

}
