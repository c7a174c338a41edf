/*
 * Turns touch drags, mouse, keyboard and gamepad input into camera rotation and per-frame
 * fire-button states for the player's weapons. Every look input ends in OnDrag, which scales and
 * clamps the delta and passes it to the camera. Camera rotation changes then flow back through
 * CameraChanged to set the aiming direction on the player's aiming controller. Each Update clears
 * the four fire flags, ORs in every input source and forwards the result to
 * WeaponButtonsController, masked by _shootingLocked, which is set while battle views are open.
 * While enabled, the pad registers itself as WeaponControl.instance and follows the player actor.
 */
using Game;
using Game.Actor;
using Game.Camera;
using Game.Core;
using Game.Equipment;
using Game.LOD;
using Game.Mail;
using Game.UI;
using Game.Weapon;
using GameUI;
using ZENRIVAN.NativeServices;
using Scripts.Utils;
using UnityEngine;

[AddComponentMenu("Game/UI/Weapon Look Pad")]
public class WeaponLookPad : TouchPad, IWeaponControl, IDraggable, IMailSubscriber<GameSettingUpdated<DisplaySensitivitySettings>>
{
    public event System.Action<IWeaponControl> ControlStateChangedEvent;

    public bool useMouseControl = false;

    /// <summary>
    /// Horizontal drag multiplier derived from screen DPI and width in OnEnable; it stays 1 when
    /// the DPI is reported as 1 or less.
    /// </summary>
    private float _koeffForRotation = 1;
    private bool _ignoreMouseClick;

    /// <summary>
    /// Distance in pixels from the left or right screen edge inside which the mouse forces a
    /// minimum rotation.
    /// </summary>
    const float AutoRotateIndent = 4f;
    const float AutoRotateSpeed = 1.0f;

    [SerializeField]
    private float _gamePadStickAccelerationSensivity;
    [SerializeField]
    private float _gamePadStickLimitSensivity;
    
    [SerializeField]
    private float _gamePadStickShootingAccelerationSensivity;
    [SerializeField]
    private float _gamePadStickShootingLimitSensivity;

    /// <summary>
    /// This is compared against the squared axis value, so the stick must pass about 0.01 in either
    /// direction to count.
    /// </summary>
    const float LookXThreshold = 0.0001f;
    const string GamePadLookHorizontalAxis = "Look X";
    const float defaultDPIforRotation = 200f;
    /// <summary>
    /// Accumulated gamepad turn speed. It grows each frame the stick is held past the threshold and
    /// resets to 0 when the stick returns.
    /// </summary>
    private float _accLookX;
    private bool _hasGamepad;
    
    public float mouseSensivityFactor = 6f;

    [SerializeField]
    private WeaponButtonsController _weaponManager;

    [SerializeField]
    private GameUI.WeaponButtonDelayController _fireAllBtn;
    [SerializeField]
    private GameUI.WeaponButtonDelayController _fire1Btn;
    [SerializeField]
    private GameUI.WeaponButtonDelayController _fire2Btn;
    [SerializeField]
    private GameUI.WeaponButtonDelayController _fire3Btn;
    [SerializeField]
    private GameUI.WeaponButtonDelayController _fire4Btn;

    private Vector2 _direction;

    public Vector2 direction
    {
        get { return _direction; }
    }
    
    private IAimingController _playerAimingBehaviour;

    /// <summary>
    /// Per-frame fire requests for the four FireButton positions; Update resets them and every
    /// input source ORs into them.
    /// </summary>
    private bool _fire1 = false;
    private bool _fire2 = false;
    private bool _fire3 = false;
    private bool _fire4 = false;

    /// <summary>
    /// Masks all fire requests. StopShooting and ViewAppeared set it, and only LastViewDisappeared
    /// clears it.
    /// </summary>
    private bool _shootingLocked;


    private float _displaySensivity = 1f;


    private void Awake()
    {
        // The initial sensitivity is read here and later changes arrive through MailReceived;
        // OnDestroy undoes both subscriptions.
        MailMessenger.Subscribe<GameSettingUpdated<DisplaySensitivitySettings>>(this);
        _displaySensivity = ApplicationContext.GameSettingsManager.DisplaySensitivitySettings.Value;

        MatchContext.BattleViewsNavigator.OnViewAppeared += ViewAppeared;
        MatchContext.BattleViewsNavigator.OnLastViewDisappeared += LastViewDisappeared;
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Gamepad presence is sampled only when the component is enabled.
        _hasGamepad = 0 < Input.GetJoystickNames().Length;

        WeaponControl.instance = this;

        PlayerActor.InstanceChangedEvent += PlayerActorChanged;
        PlayerActorChanged(PlayerActor.instance);

        if (Screen.dpi > 1f)
        {
            // Example: at 400 DPI the factor is 200 / 400 = 0.5; with originalWidth 1920 and
            // currentScreenWidth 960 it is then doubled back to 1.0.
            _koeffForRotation = defaultDPIforRotation / Screen.dpi;

            if (CommonQuality.originalWidth != 0 && CommonQuality.currentScreenWidth != 0)
                _koeffForRotation *= (float)CommonQuality.originalWidth / CommonQuality.currentScreenWidth;
        }

        // The TouchPad drag feeds rotation only on devices without a keyboard; with a keyboard,
        // UpdateMouse and UpdateKeyboardInput drive rotation instead.
        if (!PlatformManagement.CurrentDevice.HasQwertyKeyboard)
        {
            DragEvent += OnDrag;
        }

        Input.simulateMouseWithTouches = !PlatformManagement.CurrentDevice.HasQwertyKeyboard;

        PlatformManagement.OnDeviceConfigurationChanged += PlatformManagementOnDeviceConfigurationChanged;
    }

    private void PlatformManagementOnDeviceConfigurationChanged(PlatformManagement.DeviceInfo deviceInfo)
    {
        if (deviceInfo.HasQwertyKeyboard)
        {
            DragEvent -= OnDrag;
        }
        else
        {
            // Removing first keeps the handler from being attached twice when the same
            // configuration is reported again.
            DragEvent -= OnDrag;
            DragEvent += OnDrag;
        }

        Input.simulateMouseWithTouches = !PlatformManagement.CurrentDevice.HasQwertyKeyboard;

        foreach (var indicator in FindObjectsOfType<WeaponStatusIndicator>())
        {
            // Weapon status indicators are shown only on keyboard devices, where the number keys
            // toggle buttons.
            indicator.SetVisible(deviceInfo.HasQwertyKeyboard);
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        PlayerActor.InstanceChangedEvent -= PlayerActorChanged;
        if (PlayerActor.instance != null)
        {
            PlayerActorChanged(null);
        }


        // The slot is cleared only if it still points here, so a pad enabled later keeps its
        // registration.
        if (ReferenceEquals(WeaponControl.instance, this))
        {
            WeaponControl.instance = null;
        }

        // Releases every fire button so weapons stop firing while disabled; this also sets
        // _shootingLocked.
        StopShooting();

        DragEvent -= OnDrag;

        PlatformManagement.OnDeviceConfigurationChanged -= PlatformManagementOnDeviceConfigurationChanged;

        // Restores Unity's default of simulating mouse events from touches.
        Input.simulateMouseWithTouches = true;
    }

    private void OnDestroy()
    {
        MailMessenger.Unsubscribe<GameSettingUpdated<DisplaySensitivitySettings>>(this);
        if (MatchContext.BattleViewsNavigator != null)
        {
            MatchContext.BattleViewsNavigator.OnViewAppeared -= ViewAppeared;
            MatchContext.BattleViewsNavigator.OnLastViewDisappeared -= LastViewDisappeared;
        }
    }

    private void PlayerActorChanged(IActor playerActor)
    {
        if (playerActor != null)
        {
            _playerAimingBehaviour = Game.Common.Iface.FindIface<IAimingController>(playerActor);
            // After this, the aiming direction is driven from camera rotation through
            // CameraChanged.
            _playerAimingBehaviour.isAiming = true;

            CameraController.instance.TransformChangeEvent += CameraChanged;
        }
        else
        {
            _playerAimingBehaviour = null;

            ICameraController cameraController = CameraController.instance;
            if (cameraController != null)
            {
                cameraController.TransformChangeEvent -= CameraChanged;
            }
        }
    }

    public void OnDrag(Vector2 delta)
    {
        delta.x *= _koeffForRotation;

        IDraggable draggable = CameraController.instance as IDraggable;

        delta.x *= _displaySensivity;
        delta.y *= _displaySensivity;

        // Example: a delta.x of 100 with factor 0.5 and sensitivity 2 becomes 100 and is clamped
        // to 50. The y component is scaled only by sensitivity, not by the DPI factor.
        delta.x = Mathf.Clamp(delta.x, -50f, 50f);
        delta.y = Mathf.Clamp(delta.y, -50f, 50f);

        if (draggable != null)
        {
            draggable.OnDrag(delta);
        }

        // The change event fires even when the camera does not accept drags.
        ControlStateChangedEvent.SafeInvoke(this);
    }

    private void CameraChanged(int changeMask, ICameraController cameraController)
    {
        // Only rotation changes matter; updates without the rotation bit are ignored.
        if ((changeMask & UpdateReason.Rotation) != 0)
        {
            Vector3 cameraForward = cameraController.cameraForward;



            // The forward vector is projected onto the ground plane and normalized, so the aim has
            // no vertical part. A camera looking straight down gives a near-zero vector, which
            // Normalize turns into zero.
            _direction.x = cameraForward.x;
            _direction.y = cameraForward.z;
            _direction.Normalize();

            _playerAimingBehaviour.direction = new Vector3(_direction.x, 0f, _direction.y);

            ControlStateChangedEvent.SafeInvoke(this);
        }
    }

    private void Update()
    {
        // The flags are rebuilt every frame, so a source that stops reporting a press releases its
        // button on the next frame.
        _fire1 = false;
        _fire2 = false;
        _fire3 = false;
        _fire4 = false;

        if (_hasGamepad)
        {
            UpdateGamepadInput();
        }

        bool useKeyboardAndMouse = PlatformManagement.CurrentDevice.HasQwertyKeyboard;

        if (useKeyboardAndMouse)
        {
            UpdateKeyboardInput();
        }

        if (useKeyboardAndMouse)
        {
            UpdateMouse();
        }

        _fire1 |= _fire1Btn.IsPressed() || _fireAllBtn.IsPressed();
        _fire2 |= _fire2Btn.IsPressed() || _fireAllBtn.IsPressed();
        _fire3 |= _fire3Btn.IsPressed() || _fireAllBtn.IsPressed();
        _fire4 |= _fire4Btn.IsPressed() || _fireAllBtn.IsPressed();
        
        // Nothing is forwarded while no player actor is bound, because the aiming controller is
        // cleared together with it.
        if (_playerAimingBehaviour != null)
        {
            // The mapping is fixed: _fire1 goes to BOTTOM_LEFT, _fire2 to BOTTOM_RIGHT, _fire3 to
            // TOP_LEFT and _fire4 to TOP_RIGHT.
            _weaponManager.FireButtonPressed(FireButton.BOTTOM_LEFT, _fire1 && !_shootingLocked);
            _weaponManager.FireButtonPressed(FireButton.BOTTOM_RIGHT, _fire2 && !_shootingLocked);
            _weaponManager.FireButtonPressed(FireButton.TOP_LEFT, _fire3 && !_shootingLocked);
            _weaponManager.FireButtonPressed(FireButton.TOP_RIGHT, _fire4 && !_shootingLocked);

            // GetKey is true on every frame the key is held, so a reload is requested repeatedly
            // while R stays down.
            if (Input.GetKey(KeyCode.R))
            {
                _weaponManager.ReloadAllWeapons();
            }
        }
    }

    /// <summary>
    /// Checks only the on-screen buttons; the gamepad code uses it to choose the shooting
    /// sensitivities for the stick.
    /// </summary>
    private bool IsFirePressed()
    {
        return
            _fire1Btn.IsPressed() ||
            _fire2Btn.IsPressed() ||
            _fire3Btn.IsPressed() ||
            _fire4Btn.IsPressed() ||
            _fireAllBtn.IsPressed()
        ;
    }

    private void UpdateGamepadInput()
    {
        float lookX = Input.GetAxis(GamePadLookHorizontalAxis);

        if (LookXThreshold <= lookX * lookX)
        {
            // maxSpeed keeps the sign of lookX, so the cap applies in the direction the stick is
            // pushed.
            float maxSpeed = lookX * _gamePadStickLimitSensivity;

            if (!IsFirePressed())
            {
                _accLookX += lookX * _gamePadStickAccelerationSensivity;
            }
            else
            {
                _accLookX += lookX * _gamePadStickShootingAccelerationSensivity;
                maxSpeed = lookX * _gamePadStickShootingLimitSensivity;
            }

            // Example: lookX 0.5 with acceleration 2 and limit 10 adds 1 per frame until _accLookX
            // reaches 5. Pressing an on-screen fire button switches to the shooting acceleration
            // and limit.
            if (0.0f < lookX)
            {
                if (maxSpeed < _accLookX)
                {
                    _accLookX = maxSpeed;
                }
            }
            else
            {
                if (_accLookX < maxSpeed)
                {
                    _accLookX = maxSpeed;
                }
            }

            OnDrag(new Vector2(_accLookX, 0.0f));
        }
        else
        {
            _accLookX = 0.0f;
        }

        float fireAllValue = Input.GetAxis("FireAll");
        // Any positive trigger value fires all four positions, like the on-screen fire-all button.
        fireAllValue = Mathf.Clamp01(fireAllValue);

        _fire1 |= (fireAllValue > 0) || Input.GetButton("Fire1");
        _fire2 |= (fireAllValue > 0) || Input.GetButton("Fire2");
        _fire3 |= (fireAllValue > 0) || Input.GetButton("Fire3");
        _fire4 |= (fireAllValue > 0) || Input.GetButton("Fire4");
    }
    
    private void UpdateMouse()
    {
        var isNoViewVisible = !MatchContext.BattleViewsNavigator.AnyViewVisible();
        Vector3 pos = Input.mousePosition;
        // A 2-pixel border at each edge counts as outside the screen.
        bool mouseInScreen = pos.x >= 2 && pos.y >= 2 && pos.x <= Screen.width - 2 && pos.y <= Screen.height - 2;
        // A left-button press held while the cursor is outside the screen latches
        // _ignoreMouseClick until the button is released, so that press neither rotates nor fires.
        // Example: pressing at x = 1 and dragging inward keeps the latch until release.
        _ignoreMouseClick |= Input.GetMouseButton(0) && !mouseInScreen;
        _ignoreMouseClick &= Input.GetMouseButton(0);

        // Mouse look and mouse firing also require that no battle view is open and that the input
        // is not touch.
        isNoViewVisible &= !_ignoreMouseClick && !PlatformManagement.CurrentDevice.IsTouchInput();

        if (isNoViewVisible)
        {
            var pan = Input.GetAxis("Mouse X") * mouseSensivityFactor;

            // When IsSamsungDex is set, the pan is zeroed on the frame any of the three mouse
            // buttons goes down.
            if (PlatformManagement.CurrentDevice.IsSamsungDex)
            {
                if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
                {
                    pan = 0;
                }
            }

            // Within AutoRotateIndent of an edge, the pan is forced to at least one sensitivity
            // step toward that edge. Example: factor 6, the cursor at x = 2 and no mouse motion
            // give a pan of -6.
            if (Input.mousePosition.x <= AutoRotateIndent)
            {
                pan = System.Math.Min(pan, -1.0f * mouseSensivityFactor);
            } 
            else if (Screen.width - Input.mousePosition.x <= AutoRotateIndent)
            {
                pan = System.Math.Max(pan, 1.0f * mouseSensivityFactor);
            }

            OnDrag(new Vector2(pan, 0f));
        }

        // Number keys toggle buttons on release, whether or not a view is open.
        if (Input.GetKeyUp(KeyCode.Alpha1))
        {
            _weaponManager.ToggleFireButton(FireButton.BOTTOM_LEFT);
        }
        if (Input.GetKeyUp(KeyCode.Alpha2))
        {
            _weaponManager.ToggleFireButton(FireButton.BOTTOM_RIGHT);
        }
        if (Input.GetKeyUp(KeyCode.Alpha3))
        {
            _weaponManager.ToggleFireButton(FireButton.TOP_LEFT);
        }
        if (Input.GetKeyUp(KeyCode.Alpha4))
        {
            _weaponManager.ToggleFireButton(FireButton.TOP_RIGHT);
        }

        bool leftMouseButtonPressed = Input.GetMouseButton(0);
        bool rightMouseButtonPressed = Input.GetMouseButton(1);

        // && binds tighter than ||, so the left button fires every position while the right button
        // fires only positions whose button is selected.
        _fire1 |= ((leftMouseButtonPressed || _weaponManager.CanFireWeapon(FireButton.BOTTOM_LEFT) && rightMouseButtonPressed)) && isNoViewVisible;
        _fire2 |= ((leftMouseButtonPressed || _weaponManager.CanFireWeapon(FireButton.BOTTOM_RIGHT) && rightMouseButtonPressed)) && isNoViewVisible;
        _fire3 |= ((leftMouseButtonPressed || _weaponManager.CanFireWeapon(FireButton.TOP_LEFT) && rightMouseButtonPressed)) && isNoViewVisible;
        _fire4 |= ((leftMouseButtonPressed || _weaponManager.CanFireWeapon(FireButton.TOP_RIGHT) && rightMouseButtonPressed)) && isNoViewVisible;
    }

    private void StopShooting()
    {
        _shootingLocked = true;
        
        _weaponManager.FireButtonPressed(FireButton.BOTTOM_LEFT, false);
        _weaponManager.FireButtonPressed(FireButton.BOTTOM_RIGHT, false);
        _weaponManager.FireButtonPressed(FireButton.TOP_LEFT, false);
        _weaponManager.FireButtonPressed(FireButton.TOP_RIGHT, false);
    }
    
    private void ViewAppeared(IBattleView sender)
    {
        _shootingLocked = true;
    }

    private void LastViewDisappeared(IBattleView sender)
    {
        _shootingLocked = false;
    }

    private void UpdateKeyboardInput()
    {
        // This runs every frame, so OnDrag also runs with a zero delta and raises
        // ControlStateChangedEvent when no arrow key is held.
        float direct = (Input.GetKey(KeyCode.LeftArrow) ? -1 : 0) + (Input.GetKey(KeyCode.RightArrow) ? 1 : 0);
        direct *= mouseSensivityFactor;
        OnDrag(new Vector2(direct, 0.0f));
        
        
        bool rightShiftPressed = Input.GetKey(KeyCode.RightShift);
        bool leftShiftPressed = Input.GetKey(KeyCode.LeftShift);
        
        // Right Shift fires every position, while Left Shift fires only selected buttons, in the
        // same way as the left and right mouse buttons.
        _fire1 |= rightShiftPressed || (_weaponManager.CanFireWeapon(FireButton.BOTTOM_LEFT) && leftShiftPressed);
        _fire2 |= rightShiftPressed || (_weaponManager.CanFireWeapon(FireButton.BOTTOM_RIGHT) && leftShiftPressed);
        _fire3 |= rightShiftPressed || (_weaponManager.CanFireWeapon(FireButton.TOP_LEFT) && leftShiftPressed);
        _fire4 |= rightShiftPressed || (_weaponManager.CanFireWeapon(FireButton.TOP_RIGHT) && leftShiftPressed);
    }

    public void MailReceived(GameSettingUpdated<DisplaySensitivitySettings> mailMessage)
    {
        // The new value takes effect on the next OnDrag.
        _displaySensivity = mailMessage.Settings.Value;
    }
}
