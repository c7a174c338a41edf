/*
 * Switches a piece of equipment between active and inactive states and keeps its shield colliders,
 * shield sources, extra game objects and animation in step with that state. SetActive records the
 * new state and picks the matching activate or deactivate clip. It sets that clip's playback speed
 * from any network lag, then immediately pushes the state to colliders, shield sources and game
 * objects. The clip itself is only queued, and the next Update plays it and clears the queue, so
 * at most one pending clip is kept and a later SetActive in the same frame replaces it.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class AnimatedEquipment : MonoBehaviour
{
    /// <summary>
    /// Upper bound on the extra speed added for lag, so a clip never plays faster than 1 + 4 = 5
    /// times normal speed.
    /// </summary>
    private const float FixLagAnimatorMultiplier = 4f;

    [SerializeField] private string _activateAnimationName;
    [SerializeField] private string _deactivateAnimationName;

    [SerializeField] private Collider[] _shieldColliders;
    [SerializeField] private Game.Weapon.EnergyShieldSource[] _shieldSources;

    [SerializeField] private GameObject[] _gameObjects;
    /// <summary>
    /// Last requested state; SetActive compares against it and ignores calls that would not change
    /// anything.
    /// </summary>
    private bool _activated;

    /// <summary>
    /// Clip name written by SetActive and consumed by Update; null or empty means nothing is
    /// waiting to play.
    /// </summary>
    private string _queuedAnimation;
    private Animation _animation;

    public bool IsManagingShields
    {
        get
        {
            // True when either array has entries; both arrays must be non-null because the
            // non-short-circuit | evaluates both lengths.
            return _shieldSources.Length > 0 | _shieldColliders.Length > 0;
        }
    }

    void Awake()
    {
        _animation = GetComponent<Animation>();
    }

    void OnEnable()
    {
        SetActive(_activated);
    }

    public void SetActive(bool active, float deltaLag = 0f)
    {
        // A disabled component or a repeated state does nothing at all: the clip speed, the queue
        // and the collider, shield and game object updates run only on an actual change.
        if (!enabled || _activated == active) return;

        _activated = active;
        if (active && !string.IsNullOrEmpty(_activateAnimationName))
        {
            float animationSpeedModifier = 1f;
            if (deltaLag > 0f)
            {
                // Speed-up is lag divided by clip length, capped at the multiplier and added to 1;
                // for example, 0.5 s lag on a 1 s clip gives speed 1.5, and 10 s lag gives 10,
                // capped to 4, so speed is 5. With no lag the speed is reset to 1.
                float modifier = deltaLag / _animation[_activateAnimationName].length;
                modifier = Mathf.Min(modifier, FixLagAnimatorMultiplier);
                animationSpeedModifier += modifier;
            }
            _animation[_activateAnimationName].speed = animationSpeedModifier;
            // Playback is deferred to Update rather than started here.
            _queuedAnimation = _activateAnimationName;
        }
        else if (!active && !string.IsNullOrEmpty(_deactivateAnimationName))
        {
            float animationSpeedModifier = 1f;
            if (deltaLag > 0f)
            {
                float modifier = deltaLag / _animation[_deactivateAnimationName].length;
                modifier = Mathf.Min(modifier, FixLagAnimatorMultiplier);
                animationSpeedModifier += modifier;
            }
            _animation[_deactivateAnimationName].speed = animationSpeedModifier;
            _queuedAnimation = _deactivateAnimationName;
        }

        // These run on every state change even when no clip name is configured for that direction.
        SetIsTrigerToColliders(active);
        SetShieldsSourcesState(active);
        SetExtendedGameObjectsState(active);
    }

    void Update()
    {
        if (string.IsNullOrEmpty(_queuedAnimation)) return;

        _animation.Play(_queuedAnimation);
        _queuedAnimation = null;
    }

    protected void SetIsTrigerToColliders(bool active)
    {
        // Toggles each collider's enabled flag, not its trigger flag, skipping null entries.
        for (int i = 0; i < _shieldColliders.Length; i++)
        {
            if (_shieldColliders[i] != null)
            {
                _shieldColliders[i].enabled = active;
            }
        }
    }

    private void SetShieldsSourcesState(bool active)
    {
        for (int i = 0; i < _shieldSources.Length; i++)
        {
            // Uses Unity's object-to-bool conversion, which is false for missing or destroyed
            // sources.
            if (_shieldSources[i])
            {
                _shieldSources[i].SetShieldSourceState(active);
            }
        }
    }

    private void SetExtendedGameObjectsState(bool active)
    {
        for (int i = 0; i < _gameObjects.Length; i++)
        {
            if (_gameObjects[i] != null)
            {
                _gameObjects[i].SetActive(active);
            }
        }
    }

    /// <summary>
    /// Turns the whole Animation component on or off; does nothing if Awake has not yet cached it.
    /// </summary>
    public void SetAnimationEnabled(bool state)
    {
        if (_animation != null)
        {
            _animation.enabled = state;
        }
    }
}
