/*
 * Charge ability view for a hold-to-use button: while ButtonPressed is set and the button is
 * interactable, Update fires the base click every frame. Its SwitchState sets interactivity and a
 * _disabled flag per state. SwitchStateAdditional then derives icon tint, button colour and
 * processing indicator from _disabled, ButtonPressed and _state.
 */
using UnityEngine;

public class AbilityViewWithChargesContinuous : AbilityViewWithCharges
{
    [SerializeField] private Colors _buttonColors;

    private UnityEngine.UI.Image _buttonImage;
    private bool _buttonPressed;
    private bool _disabled;
    
    /// <summary>
    /// Setting it refreshes the visuals at once, so press and release show without any state
    /// change.
    /// </summary>
    public bool ButtonPressed
    {
        get { return _buttonPressed; }
        set
        {
            _buttonPressed = value;
            SwitchStateAdditional();
        }
    }

    protected override void Start()
    {
        // Fetched before base.Start runs, because SwitchStateAdditional uses _buttonImage without
        // a null check and any state switch made during start-up would reach it.
        _buttonImage = _button.GetComponent<UnityEngine.UI.Image>();
        base.Start();
    }

    protected void Update()
    {
        if (ButtonPressed && _button.interactable)
        {
            OnClick();
        }
    }

    protected override void SwitchState()
    {
        switch (_state)
        {
            case State.Inactive:
            case State.Active:
                _button.interactable = true;
                _disabled = false;
                break;
            case State.Reloading:
                _button.interactable = false;
                _disabled = true;
                break;
            case State.Processing:
                _button.interactable = false;
                _disabled = false;
                break;
            case State.Broken:
                _button.interactable = false;
                _disabled = true;
                _broken.SetActive(true);
                break;
        }
        SwitchStateAdditional();
    }

    private void SwitchStateAdditional()
    {
        // Disabled colours win over pressed colours, which win over normal ones.
        if (_disabled)
        {
            _icon.color = _disabledIcon;
            _buttonImage.color = _buttonColors.Disabled;
        }
        else if (ButtonPressed)
        {
            _icon.color = _disabledIcon;
            _buttonImage.color = _buttonColors.Pressed;
        }
        else
        {
            _icon.color = Color.white;
            _buttonImage.color = _buttonColors.Normal;
        }
        SwitchProcessing();
    }

    private void SwitchProcessing()
    {
        if (_processingIndicator != null)
        {
            // Example: Processing with the button held shows the indicator; Reloading never does,
            // since _disabled is true there.
            var isActive = !_disabled && (ButtonPressed || _state == State.Active);
            _processingIndicator.SetActive(isActive);
        }
    }

    [System.Serializable]
    private struct Colors
    {
        public Color Normal;
        public Color Pressed;
        public Color Disabled;
    }
}
