/*
 * Ability base component: it shows a UI control for the ability only while its actor is the
 * current player actor, and starts the ability either from that control's action event or from the
 * "Ability" input axis polled in LateUpdate. PlayerActorChanged chooses between ActivateUI and
 * DeactivateUI, and it runs on actor start, on actor activation and on every change of the player
 * instance. ActivateUI loads the control prefab once and keeps it in _uiGameObject and _control
 * until DestroyUI releases them. Every start goes through TryStartAbility, where
 * WillStartAbilityEvent handlers can veto it before the virtual StartAbility runs.
 */
using Game.Actor;
using Game.Common;
using Game.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class Ability : Game.Actor.BehaviourActorComponent, IAbility
{
    public const string AbilityAxis = "Ability";
    /// <summary>
    /// Resources folder prefix; ActivateUI appends _uiPrefabPath to it, so a path of "Boost" loads
    /// "UI/Abilities/Boost".
    /// </summary>
    private const string pathPrefix = "UI/Abilities/";

    /// <summary>
    /// Slot index passed to AbilityController.PlaceControl when the UI is created; the attribute
    /// lets data saved under abilityIndex still load.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAsAttribute("abilityIndex")]
    private int _abilityIndex;

    [SerializeField]
    [FormerlySerializedAsAttribute("uiPrefabPath")]
    private string _uiPrefabPath;

    /// <summary>
    /// Backing value for enabled; ActivateUI reapplies it to the control's state each time the UI
    /// is shown.
    /// </summary>
    [SerializeField]
    private bool _isEnabled;

    [SerializeField]
    protected string _name;

    [SerializeField]
    protected string _icon;

    protected AbilityView _abilityView;

    protected AbilityView abilityView { get { return _abilityView; } set { _abilityView = value; } }

    public event WillStartAbilityDelegate WillStartAbilityEvent;

    private GameObject _uiGameObject;
    /// <summary>
    /// Null until ActivateUI creates the UI; while it is set, ActivateUI does not instantiate the
    /// prefab again.
    /// </summary>
    private IActionEventProvider _control;

    public bool enabled
    {
        get { return _isEnabled; }
        // Setting goes through SetEnabled so that a stateful control, if present, mirrors the
        // value.
        set { SetEnabled(value); }
    }

    public string UIPrefabPath
    {
        get { return _uiPrefabPath; }
    }

    public int AbilityIndex
    {
        get { return _abilityIndex; }
    }

    protected virtual void Awake()
    {
    }

    protected void Start()
    {
        // The actor is looked up on the root of the hierarchy, so the ability may sit on any child
        // object of the actor.
        actor = transform.root.gameObject.FindIface<IActor>();
    }

    protected override void OnDestroy()
    {
        DestroyUI();
        WillStartAbilityEvent = null;
        _control = null;

        base.OnDestroy();
    }

    private void SetEnabled(bool value)
    {
        _isEnabled = value;

        // Only controls implementing IStatefulUIControl show the state; for others, or before the
        // UI exists, only the flag changes.
        var statefullControl = _control as IStatefulUIControl;

        if (statefullControl != null)
        {
            statefullControl.state = value ? UIControlState.Enabled : UIControlState.Disabled;
        }
    }

    private void TryStartAbility()
    {
        // Handlers run in order on the same ref variable, so the value left by the last one
        // decides; true cancels this start.
        if (WillStartAbilityEvent != null)
        {
            var preventStart = false;

            WillStartAbilityEvent(ref preventStart);

            if (preventStart)
                return;
        }

        StartAbility();
    }

    protected virtual void StartAbility()
    {
    }

    protected virtual void StopAbility()
    {
    }

    /// <summary>
    /// sender is ignored, so a control press goes through the same veto path as the input axis.
    /// </summary>
    public void OnAction(IActionEventProvider sender = null)
    {
        TryStartAbility();
    }

    public override void OnActorStart()
    {
        // Calling once with the current instance shows or hides the UI right away instead of
        // waiting for the next change.
        PlayerActor.InstanceChangedEvent += PlayerActorChanged;
        PlayerActorChanged(PlayerActor.instance);
    }

    public override void OnActorActivate()
    {
        PlayerActorChanged(PlayerActor.instance);
    }

    public override void OnActorDeactivate()
    {
        DeactivateUI();
    }

    protected override void RemoveComponent()
    {
        // Unsubscribed first so later player changes no longer reach this component during and
        // after teardown.
        PlayerActor.InstanceChangedEvent -= PlayerActorChanged;
        DestroyUI();
        WillStartAbilityEvent = null;

        if (actor.actorState == ActorState.Active)
        {
            OnActorDeactivate();
        }

        base.RemoveComponent();
    }

    protected virtual void OnUIActivated()
    {

    }

    protected virtual void ActivateUI()
    {
        // Creation happens once; a missing AbilityController skips it, and a prefab that fails to
        // load or isn't a GameObject leaves _control null so a later call tries again.
        if (_control == null && AbilityController.Instance != null)
        {
            var uiPrefab = Resources.Load(string.Format("{0}{1}", pathPrefix, _uiPrefabPath));

            if (uiPrefab == null)
            {
                return;
            }

            _uiGameObject = Instantiate(uiPrefab) as GameObject;

            if (_uiGameObject == null)
            {
                return;
            }

            _abilityView = _uiGameObject.GetComponent<AbilityView>();

            AbilityController.Instance.PlaceControl(_abilityIndex, _uiGameObject);
            // The prefab is expected to carry an IActionEventProvider, since ActionEvent is
            // subscribed right away.
            _control = _uiGameObject.FindIface<IActionEventProvider>();
            _control.ActionEvent += OnAction;


            // A "Space" keyboard label is placed 40 units below the view; DeactivateUI clears
            // labels under the UI object.
            KeyboardLabelProvider.CreateKeyboardLabel("Space", _abilityView.transform, new Vector3(0f, -40f, 0f));
        }

        if (_uiGameObject != null)
        {
            _uiGameObject.SetActive(true);
        }

        // Re-applying the stored flag pushes it to the state of a freshly created control.
        enabled = _isEnabled;

        OnUIActivated();
    }

    protected virtual void DeactivateUI()
    {
        if (_uiGameObject != null)
        {
            _uiGameObject.SetActive(false);

            KeyboardLabelProvider.ClearKeyboardLabels(_uiGameObject.transform);
        }
    }

    protected virtual void DestroyUI()
    {
        if (_uiGameObject != null)
        {
            // _control is released only when the UI object exists, as ActivateUI sets both in the
            // same block.
            _control.ActionEvent -= OnAction;
            _control = null;

            Destroy(_uiGameObject);
            _uiGameObject = null;
        }
    }

    private void PlayerActorChanged(IActor playerActor)
    {
        // The UI shows only for the current player actor in the Active state; every other case
        // hides it.
        if (playerActor != null && ReferenceEquals(playerActor, actor) && actor.actorState == ActorState.Active)
        {
            ActivateUI();
        }
        else
        {
            DeactivateUI();
        }
    }

    protected virtual void LateUpdate()
    {
        // Polled every frame, so a held axis can call TryStartAbility on each frame; only the
        // player's own ability reacts.
        if (enabled && Input.GetAxis(AbilityAxis) > 0 && ReferenceEquals(PlayerActor.instance, actor))
        {
            TryStartAbility();
        }
    }

    public virtual string GetAbilityName()
    {
        return _name;
    }

    public virtual string GetAbilityIcon()
    {
        return _icon;
    }

    public Game.Actor.Components.MechStatsComponent MechStatsComponent
    {
        // Looked up on each access, not cached.
        get { return actor.FindIface<Game.Actor.Components.MechStatsComponent>(); }
    }
}
