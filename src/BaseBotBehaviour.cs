/*
 * Shared base for bot behaviours. Setup stores the controller. Start records an end callback,
 * marks the behaviour active and subscribes to events. StopBehaviour unsubscribes and then fires
 * that callback. Subclasses override the subscribe hooks and call the protected helpers to pick a
 * target mech or a capture-zone point. The nested Target class gives controllers a position that
 * follows a mech while the reference to it is set.
 */
using Game.Common;
using UnityEngine;

public class BaseBotBehaviour
{
    protected BotMechController _botController;
    /// <summary>
    /// Callback passed to Start; StopBehaviour invokes it when it ends an active behaviour.
    /// </summary>
    protected System.Action _onBehaviourEnded;
    protected bool _isActive;
    protected Mech _target;
    /// <summary>
    /// Upper bound, in world units, of the random amount FindNearestEnemy subtracts from each
    /// distance.
    /// </summary>
    protected float _noiseDistance = 20f;

    public virtual void Setup(BotMechController botController)
    {
        _botController = botController;
    }


    public virtual void Start(System.Action onEnded)
    {
        _onBehaviourEnded = onEnded;
        _isActive = true;
        SubscribeToEvents();
    }


    public virtual void StopBehaviour()
    {
        // A second stop returns here, because the first one cleared _botController inside
        // UnSubscribeFromEvents.
        if (!_isActive || _botController == null)
        {
            return;
        }
        UnSubscribeFromEvents();
        if (_isActive && _onBehaviourEnded != null)
        {
            // _isActive is cleared only when a callback was supplied, and it is reset before the
            // callback runs, so code inside the callback sees the behaviour as ended.
            _isActive = false;
            _onBehaviourEnded();
        }
    }


    protected virtual void SubscribeToEvents()
    {
    }


    protected virtual void UnSubscribeFromEvents()
    {
        // Once the controller is cleared, Setup must be called again before the behaviour can be
        // restarted.
        _botController = null;
    }


    /// <summary>
    /// Stores in _target the closest mech among the members of Team.next. With addNoise, each
    /// distance is reduced by a random 0 to _noiseDistance. For mechs at 30 and 40 units with
    /// noises of 5 and 18, the scores are 25 and 22, so the farther mech wins. Any finite score
    /// beats float.MaxValue, so the method returns false only for an empty member list, and then
    /// _target keeps its previous value.
    /// </summary>
    protected bool FindNearestEnemy(bool addNoise)
    {
        float minDistance = float.MaxValue;

        bool isFound = false;

        var teamMembers = _botController.mech.Team.next.Members;
        for (int i = 0; i < teamMembers.Count; i++)
        {
            var member = teamMembers[i];
            Mech mech = member as Mech;
            float noise = 0f;
            if (addNoise)
            {
                noise = Random.Range(0, _noiseDistance);
            }

            var distance = ((mech.gameObject.transform.position - _botController.gameObject.transform.position).magnitude - noise);

            if (minDistance > distance)
            {
                _target = mech;
                minDistance = distance;
                isFound = true;
            }
        }
        return isFound;
    }


    /// <summary>
    /// Returns the position of a randomly chosen capture zone, or Vector3.zero when the match is
    /// not an IKOHMatch or has no zone array. Random.Range with int arguments excludes the upper
    /// bound, so the index stays below Length.
    /// </summary>
    protected Vector3 GetRandomBeaconPoint()
    {
        var point = Vector3.zero;

        var kohMath = Game.Match.Match.instance as IKOHMatch;
        if (kohMath == null)
        {
            return point;
        }

        var beacons = kohMath.kohGame.captureZones;
        if (beacons == null)
        {
            return point;
        }
        int index = Random.Range(0, beacons.Length);
        point = beacons[index].position;
        return point;
    }


    /// <summary>
    /// Linear scan for the capture zone closest to the bot. It uses the same Vector3.zero fallback,
    /// which cannot be told apart from a real zone at the origin.
    /// </summary>
    protected Vector3 GetNearestBeaconPoint()
    {
        float minDistance = float.MaxValue;
        var point = Vector3.zero;

        var kohMath = Game.Match.Match.instance as IKOHMatch;
        if (kohMath == null)
        {
            return point;
        }

        var beacons = kohMath.kohGame.captureZones;

        if (beacons == null)
        {
            return point;
        }

        for (int i = 0; i < beacons.Length; i++)
        {
            var beacon = beacons[i];
            float distance = (_botController.gameObject.transform.position - beacon.position).magnitude;
            if (distance < minDistance)
            {
                point = beacon.position;
                minDistance = distance;
            }
        }
        return point;
    }


    protected Vector3 GetNearestUncapturedBeaconPoint()
    {
        float minDistance = float.MaxValue;
        var point = Vector3.zero;

        var kohMath = Game.Match.Match.instance as IKOHMatch;
        if (kohMath == null)
        {
            return point;
        }

        var beacons = kohMath.kohGame.captureZoneControllers;

        if (beacons == null)
        {
            return point;
        }

        for (int i = 0; i < beacons.Length; i++)
        {
            var beacon = beacons[i];
            // Beacons owned by the bot's own team are skipped. If all are owned, Vector3.zero
            // is returned.
            if (_botController.mech.Team != null && _botController.mech.Team.index == beacon.GetTeamOwnerId())
            {
                continue;
            }
            float distance = (_botController.gameObject.transform.position - beacon.captureZone.position).magnitude;
            if (distance < minDistance)
            {
                point = beacon.captureZone.position;
                minDistance = distance;
            }
        }
        return point;
    }

    /// <summary>
    /// Wraps a mech so consumers read either its body position or its aim point. The value is
    /// captured at construction and refreshed on every read while the mech reference is non-null.
    /// </summary>
    public class Target
    {
        private bool _getAimPointPos;
        private Mech _mech;
        private Vector3 _pos;

        public Target(Mech mech, bool aimPoint)
        {
            _mech = mech;
            _getAimPointPos = aimPoint;
            if (aimPoint)
            {
                _pos = _mech.aimPoint;
            }
            else
            {
                _pos = _mech.position;
            }
        }


        public Vector3 position
        {
            get
            {
                if (_mech != null)
                {
                    _pos = (_getAimPointPos) ? (_mech.aimPoint) : (_mech.position);
                }

                // When _mech is null, the last cached position is returned.
                return _pos;
            }
        }
    }
}
