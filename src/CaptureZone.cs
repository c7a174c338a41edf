/*
 * Implements a trigger-based zone actor that shows its ownership through colour and tells
 * listeners when actors walk in or out. The state setter recolours the ray mesh and the projected
 * disc, hides the ray when the zone is disabled, and switches the collider on or off. Update fades
 * the disc in or out by camera distance. Awake forces the first state change and then gives the
 * zone its own material copies, which OnDestroy releases. The spawn helpers pick points from the
 * configured sets and fall back to the zone's own transform.
 */
using System;

using Game.Actor;
using Game.Common;
using Game.Match;

using UnityEngine;

public class CaptureZone : Actor
{
    /// <summary>
    /// Raised from OnTriggerEnter with the actor found on the entering collider's root object;
    /// nothing fires when no actor is found there.
    /// </summary>
    public event Action<CaptureZone, IActor> onActorEnter;
    public event Action<CaptureZone, IActor> onActorExit;

    public GameObject neutralRay;
    public GameObject neutralZone;

    public float zonesVisibleDistance;
    /// <summary>
    /// Alpha change per second during a fade: with a value of 2, a full fade from 0 to 1 takes half
    /// a second.
    /// </summary>
    public float zoneToAlphaTime;

    public Color neutralColor;
    public Color friendColor;
    public Color foeColor;
    public Color nextColor;

    public ICaptureZoneController controller
    {
        get;
        set;
    }


    public enum State
    {
        Neutral,
        CapturedByFriends,
        CapturedByEnemies,
        Disabled,
        Next,
    }

    /// <summary>
    /// Current disc opacity, kept in 0..1 by Update and written to the projector material's _Alpha.
    /// </summary>
    private float _currentAlpha;

    [SerializeField]
    private bool _disabledByDefault = false;

    public SpawnPointSet[] spawnSet;

	private State _state;
    /// <summary>
    /// Mirrors the collider's enabled flag, so the setter touches the collider only when the wanted
    /// value actually changes.
    /// </summary>
    private bool _colliderEnabled;    

    public State state
    {
        get
        {
            return _state;
        }

        set
        {
            // Returning on an unchanged state skips the material writes; Awake relies on this by
            // first seeding _state with a different value.
            if (_state == value)
                return;

            _state = value;

            var rendererRay = neutralRay.GetComponent<MeshRenderer>();
            rendererRay.material.SetColor("_Color", GetActiveZoneColor());
            // The ray is shown in every state except Disabled, while the collider below is also
            // switched off for Next.
            neutralRay.SetActive(_state != State.Disabled);

            var projector = neutralZone.GetComponent<Projector>();
            projector.material.SetColor("_Color", GetActiveZoneColor());

            var enableCollider = _state != State.Next && _state != State.Disabled;
            if (_colliderEnabled != enableCollider)
            {
                _colliderEnabled = enableCollider;
                var capsule = GetComponent<Collider>();
                capsule.enabled = enableCollider;
            }
        }
    }

    /// <summary>
    /// Disabled has no colour of its own and falls through to the neutral colour.
    /// </summary>
    Color GetActiveZoneColor()
    {
        switch (_state)
        {
        case State.Neutral:
            return neutralColor;
        case State.CapturedByFriends:
            return friendColor;
        case State.CapturedByEnemies:
            return foeColor;
        case State.Next:
            return nextColor;
        default:
            return neutralColor;
        }
    }

    void Update()
    {
        // Compares squared lengths, so no square root is needed; a camera tagged as main must
        // exist.
        if ((Camera.main.transform.position - transform.position).sqrMagnitude <
            (zonesVisibleDistance * zonesVisibleDistance))
        {
            if (_currentAlpha < 1)
            {
                _currentAlpha = Mathf.Clamp01(_currentAlpha + (Time.deltaTime * zoneToAlphaTime));
                var projector = neutralZone.GetComponent<Projector>();
                projector.material.SetFloat("_Alpha", _currentAlpha);
            }
        }
        else if (_currentAlpha > 0)
        {
            _currentAlpha = Mathf.Clamp01(_currentAlpha - (Time.deltaTime * zoneToAlphaTime));
            var projector = neutralZone.GetComponent<Projector>();
            projector.material.SetFloat("_Alpha", _currentAlpha);
        }

        // The disc object is deactivated once it has fully faded out, and also while the zone is
        // Disabled or Next, whatever its alpha.
        var neutralZoneActive = _currentAlpha > 0 && _state != State.Disabled && _state != State.Next;
        if (neutralZone.activeSelf != neutralZoneActive)
        {
            neutralZone.SetActive(neutralZoneActive);
        }
    }

    /// <summary>
    /// Returns the point at index within the preset, wrapping the index: with four points, index 6
    /// gives point 2. A negative argument, a missing set or an empty point list returns the zone's
    /// own transform.
    /// </summary>
    public Transform GetSpawnPoint(int preset, int index)
    {
        if (preset < 0 || index < 0)
            return gameObject.transform;

        if (spawnSet == null || spawnSet.Length == 0 || spawnSet.Length <= preset || spawnSet[preset] == null)
            return gameObject.transform;

        var spawnSetItem = spawnSet[preset];
        if (spawnSetItem.spawnPoints == null || spawnSetItem.spawnPoints.Length == 0)
            return gameObject.transform;

        var spawnPointIndex = index % spawnSetItem.spawnPoints.Length;

        return spawnSetItem.spawnPoints[spawnPointIndex].transform;
    }

    /// <summary>
    /// Scans the preset in array order and returns the first non-null, active point whose layer
    /// equals the team's layer; if none matches, it returns the zone's own transform.
    /// </summary>
    public Transform GetSpawnPointByTeamIndex(int preset, Game.Team.Team team)
    {
        if (preset < 0)
            return gameObject.transform;

        if (spawnSet == null || spawnSet.Length == 0 || spawnSet.Length <= preset || spawnSet[preset] == null)
            return gameObject.transform;

        var spawnSetItem = spawnSet[preset];
        if (spawnSetItem.spawnPoints == null || spawnSetItem.spawnPoints.Length == 0)
            return gameObject.transform;

        var points = spawnSetItem.spawnPoints;
        for (int i = 0; i < points.Length; i++)
        {
            var t = points[i];

            if (t == null)
                continue;

            var go = t.gameObject;
            // inactive points are not used
            if (go.activeSelf && go.layer == team.layer)
                return t;
        }

        return gameObject.transform;
    }

    protected override void Awake()
    {
        base.Awake();

		// Starts from a different state so the setter applies the initial colours and visibility.
		_state = _disabledByDefault ? State.Neutral : State.Disabled;
		// The next two lines set the collider explicitly. When the zone starts Disabled, the
		// setter sees _colliderEnabled already false and leaves the collider as authored.
		state = _disabledByDefault ? State.Disabled : State.Neutral;
        _colliderEnabled = !_disabledByDefault;
        GetComponent<Collider>().enabled = !_disabledByDefault;

        //coping materials
        var projector = neutralZone.GetComponent<Projector>();
        // Each zone gets its own material copy, so colour and alpha changes do not reach other
        // zones that share the asset.
        projector.material = new Material(projector.material);
        var rendererRay = neutralRay.GetComponent<MeshRenderer>();
        rendererRay.material = new Material(rendererRay.material);
    }

    void OnDestroy()
    {
        var projector = neutralZone.GetComponent<Projector>();
        // Destroys the copies made in Awake; Unity does not free them together with the object.
        Destroy(projector.material);

        var rendererRay = neutralRay.GetComponent<MeshRenderer>();
        Destroy(rendererRay.material);
    }

    void OnTriggerEnter(Collider collider)
    {
        // Looks the actor up on the root object, so colliders on an actor's child parts still
        // resolve to that actor.
        var actor = Iface.FindIface<IActor>(collider.transform.root.gameObject);

        if (actor != null && onActorEnter != null)
        {
            onActorEnter(this, actor);
        }
    }

    void OnTriggerExit(Collider collider)
    {
        var actor = Iface.FindIface<IActor>(collider.transform.root.gameObject);

        if (actor != null && onActorExit != null)
        {
            onActorExit(this, actor);
        }
    }



}
