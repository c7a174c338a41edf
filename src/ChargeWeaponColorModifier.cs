/*
 * Drives a color property on the weapon's renderers from an IChargeWeapon's charge value. Start
 * finds the charge weapon on the same GameObject and takes its actor. OnActorStart puts the
 * configured shader on one shared material, subscribes to charge and reload events and joins the
 * update queue. DoUpdate eases a displayed charge toward the weapon's charge and writes it to the
 * material. OnActorDestroy undoes all of this and restores the previous shader.
 */
using UnityEngine;
using Game.Weapon;

public class ChargeWeaponColorModifier : Game.Actor.BehaviourActorComponent, Game.Common.IUpdatable
{
    [SerializeField]
    private MeshRenderer[] _renderers;

    [SerializeField]
    private string _ColorModifierShaderPropertyName = "_ColorModifier";
    /// <summary>
    /// This is the tolerance for the gap between the displayed charge and the real charge.
    /// </summary>
    private float _accuracy = 0.03f;

    private bool _isCharging = false;
    private float _currentCharge = 0;
    private IChargeWeapon _chargeWeapon;
    private int _colorModifierID;

    [SerializeField]
    private float _chargeColorMultiplier = 1f;

    [SerializeField]
    private float _chargeSpeed = 1f;

    [SerializeField]
    private Shader _shader;

    [SerializeField]
    private Color _color;

    private Material _material;
    private Shader _previousShader;
    

    public void Start()
    {
        _chargeWeapon = Game.Common.Iface.FindIface<IChargeWeapon>(this.gameObject);
        if( _chargeWeapon != null)
        {
            // The cast requires the charge weapon to be a BehaviourActorComponent.
            this.actor = (_chargeWeapon as Game.Actor.BehaviourActorComponent).actor;
        }
    }

    public override void OnActorStart()
    {
        base.OnActorStart();

        if ( _chargeWeapon != null)
        {
            // This must run before SetMaterialChargeValue below, because ReplaceShader is what
            // sets _material and _colorModifierID.
            ActivateShader();

            _chargeWeapon.ChargeStateChangedEvent += OnChargeStateChanged;
            // This syncs the cached flag with the weapon's current state, since the event only
            // reports later changes.
            OnChargeStateChanged(_chargeWeapon.isCharging, _chargeWeapon);

            // The charge weapon is required to also be a ShootingWeapon. The same cast is repeated
            // on destroy to unsubscribe.
            ShootingWeapon shWeapon = _chargeWeapon as ShootingWeapon;
            shWeapon.ReloadingEvent += OnReloading;

            _currentCharge = _chargeWeapon.minCharge;
            SetMaterialChargeValue(_currentCharge);

            Game.Common.UpdateQueue.AddToUpdateQueue(this);
        }
    }

    public override void OnActorDestroy()
    {
        if ( _chargeWeapon != null)
        {
            _chargeWeapon.ChargeStateChangedEvent -= OnChargeStateChanged;
            ShootingWeapon shWeapon = _chargeWeapon as ShootingWeapon;
            shWeapon.ReloadingEvent -= OnReloading;
            Game.Common.UpdateQueue.RemoveFromUpdateQueue(this);
            _chargeWeapon = null;
        }

        DeactivateShader();

        _material = null;
        _renderers = null;
        _shader = null;
        _ColorModifierShaderPropertyName = null;

        base.OnActorDestroy();
    }

    private void ActivateShader()
    {   
        ReplaceShader(_shader);
    }

    private void DeactivateShader()
    {
        ReplaceShader(_previousShader);

        _previousShader = null;
    }

    /// <summary>
    /// Takes a material instance from the first non-null renderer, remembers its shader and swaps
    /// in newShader. It then assigns that one material to this renderer and to every later non-null
    /// renderer, so a single SetVector reaches all of them. The inner loop advances the same index
    /// through the rest of the array, and the break ends the outer loop.
    /// </summary>
    private void ReplaceShader(Shader newShader)
    {
        for (int i = 0; i < _renderers.Length; i++)
        {
            MeshRenderer renderer = _renderers[i];

            if (renderer != null)
            {
                _colorModifierID = Shader.PropertyToID(_ColorModifierShaderPropertyName);

                _material = renderer.material;
                _previousShader = _material.shader;
                _material.shader = newShader;

                renderer.sharedMaterial = _material;

                for (i++; i < _renderers.Length; i++)
                {
                    renderer = _renderers[i];

                    if (renderer != null)
                    {
                        renderer.sharedMaterial = _material;
                    }
                }

                break;
            }
        }
    }

    private void OnChargeStateChanged(bool isCharging, IChargeWeapon weapon)
    {
        _isCharging = isCharging;

        if (_isCharging)
        {
            this.enabled = true;
        }
    }

    void OnReloading(bool isReloading, bool wasReloading, float deltaAmmo, IShootingWeapon weapon)
    {
        if (!isReloading && wasReloading)
        {
            this.enabled = true;
        }
    }

    Game.Common.IUpdatable Game.Common.IUpdatable.next { get; set; }
    Game.Common.IUpdatable Game.Common.IUpdatable.prev { get; set; }
    public void DoUpdate()
    {
        // This eases the value toward the target. With current 0, target 1, _chargeSpeed 5 and a
        // 0.02 s frame, the factor is 0.1 and the displayed charge becomes 0.1.
        _currentCharge = Mathf.Lerp(_currentCharge, _chargeWeapon.chargeValue, _chargeSpeed * Time.smoothDeltaTime);

        float diff = Mathf.Abs(_currentCharge - _chargeWeapon.chargeValue);

        // Once charging has stopped and the gap is under _accuracy, the value snaps to the exact
        // charge. While charging, gaps under _accuracy are not written at all.
        if( !_isCharging && diff < _accuracy)
        {
            _currentCharge = _chargeWeapon.chargeValue;
            SetMaterialChargeValue(_currentCharge);
        }

        if(diff > _accuracy)
        {
            SetMaterialChargeValue(_currentCharge);
        }       
    }

    private void SetMaterialChargeValue(float chargeValue)
    {
        float val = chargeValue * _chargeColorMultiplier;
        // The RGB of _color is scaled by charge times multiplier, and alpha is fixed at 1. For
        // example, charge 0.5, multiplier 2 and color (1, 0.5, 0) give (1, 0.5, 0, 1).
        _material.SetVector(_colorModifierID, new Vector4(val * _color.r, val * _color.g, val * _color.b, 1));
    }
}
