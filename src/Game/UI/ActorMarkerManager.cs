/*
 * Creates, positions and recycles ActorMarker instances for the members of two teams on a HUD
 * canvas. Once the local team is known, it subscribes to both teams' member events and keeps
 * markers in a jagged array indexed by team and member index, reusing cached markers when a cache
 * exists. While a camera controller exists it runs in the late update queue: every tenth update
 * rechecks distance limits and canvas size for all markers, and the others only reposition markers
 * that are not hidden. Positioning projects each anchor to the viewport, pins off-screen actors to
 * the borders and maps the result to canvas coordinates.
 */
using System;
using Game.Actor;
using Game.Common;
using Game.Core;
using Game.Match;
using Game.ObjectCache;
using Game.Team;
using Game.Utils;
using UnityEngine;

namespace Game.UI
{


    public class ActorMarkerManager : MonoBehaviour, ILateUpdatable
    {

        /// <summary>
        /// A marker pinned to the left edge turns -90 degrees about Z and one on the right edge
        /// turns 90 degrees; crowns get the opposite rotation.
        /// </summary>
        private static readonly Quaternion LeftRotation = Utils.Math.RotationAroundZ(-90f);
        private static readonly Quaternion RightRotation = Utils.Math.RotationAroundZ(90f);

        /// <summary>
        /// Compared against squared distance to the player, hence the squared range; positive
        /// infinity turns the limit off.
        /// </summary>
        [SerializeField, Range(0, 2500 * 2500)] private float _maxEnemyMarkerDistance;
        [SerializeField, Range(0, 2500 * 2500)] private float _maxFriendMarkerDistance;
        [SerializeField, Range(0, 2500 * 2500)] private float _maxSquadMarkerDistance;
        /// <summary>
        /// Added to viewport coordinates before the border tests, which shifts where markers count
        /// as on screen.
        /// </summary>
        [SerializeField] private Vector2 _viewportOffset;
        /// <summary>
        /// Inset in viewport units used when a marker is pinned to an edge.
        /// </summary>
        [SerializeField] private Vector2 _viewportBorderOffset;
        [SerializeField] private GameObject _markerPrefab;
        /// <summary>
        /// Scaled by _baseDistance divided by depth, so this offset shrinks as the actor gets
        /// farther from the camera.
        /// </summary>
        [SerializeField] private Vector2 _markerBaseOffset;
        [SerializeField] private float _baseDistance;

        RectTransform _rectTransform;
        Rect _canvasRect;

        /// <summary>
        /// Indexed by team index, then member index; built in OnTeamAssigned.
        /// </summary>
        ActorMarker[][] _markers;
        /// <summary>
        /// Counts down once per late update, and a full pass runs at zero; since it starts at 0,
        /// the first update is a full pass.
        /// </summary>
        int _skipCheckDistanceCounter;
        const int SkipCheckDistanceLimit = 10;
        /// <summary>
        /// Viewport x band that counts as near the screen center, where stealth and extra icons are
        /// shown.
        /// </summary>
        const float ViewPortLeftBorder = 0.33f;
        const float ViewPortRightBorder = 0.67f;
        Vector3 _lastPlayerPosition;

        UnityEngine.Camera _worldCamera;
        Team.Team _allyTeam;

        CachedObject.Cache _markerCache;

        void Start()
        {
            var cacheManager = ObjectCacheManager.instance;
            _markerCache = cacheManager.GetCache(_markerPrefab);

            _rectTransform = transform as RectTransform;
            UpdateCanvasMetrics();

            Camera.CameraController.InstanceChangedEvent += OnCameraControllerChanged;
            // Called with the current controller, so a camera that already exists is used without
            // waiting for the event.
            OnCameraControllerChanged(Camera.CameraController.instance);

            var matchManager = Match.Match.instance;
            if (matchManager != null)
            {
                // If the team is already known, markers are built at once; otherwise building
                // waits for TeamAssignedEvent.
                var team = matchManager.team;
                if (team != null)
                    OnTeamAssigned(team);
                else
                    matchManager.TeamAssignedEvent += OnTeamAssigned;
            }
        }

        void OnDestroy()
        {
            Match.IMatch match = Match.Match.instance;
            if (match != null)
            {
                match.TeamAssignedEvent -= OnTeamAssigned;
            }

            DestroyMarkers();
            Camera.CameraController.InstanceChangedEvent -= OnCameraControllerChanged;
            // Passing null clears the camera and leaves the late update queue.
            OnCameraControllerChanged(null);

            // Both team slots are unsubscribed whether or not they were subscribed; removing a
            // handler that is not attached has no effect.
            for (int i = 0; i < 2; i++)
            {
                Team.Team team = TeamManager.GetTeamWithIndex(i);
                team.memberRemovedEvent -= OnTeamMemberRemoved;
                team.memberAddedEvent -= OnTeamMemberAdded;
            }
            _allyTeam = null;
        }

        void OnTeamAssigned(Team.Team allyTeam)
        {
            _allyTeam = allyTeam;

            // The code in this class uses team indices 0 and 1 only.
            int teams = 2;

            _markers = new ActorMarker[teams][];
            for (int i = 0; i < teams; i++)
            {
                // Each array starts empty and grows as members are added, including members
                // already on the team.
                _markers[i] = new ActorMarker[0];

                Team.Team team = TeamManager.GetTeamWithIndex(i);
                team.memberAddedEvent += OnTeamMemberAdded;
                team.memberRemovedEvent += OnTeamMemberRemoved;

                for (int j = 0; j < team.Members.Count; j++)
                    OnTeamMemberAdded(team.Members[j], team);
            }
        }

        void OnTeamMemberAdded(ITeamMember member, Team.Team team)
        {
            int t = team.index;
            int m = member.Index;

            // Grows by one slot only, so members are expected in index order. Example: with 3
            // markers, a member of index 3 makes the length 4.
            if (_markers[t].Length <= m)
                Array.Resize(ref _markers[t], _markers[t].Length + 1);

            ActorMarker marker;
            if (_markerCache != null)
            {
                marker = _markerCache.TryActivate().GetComponent<ActorMarker>();
            }
            else
            {
                marker = Instantiate(_markerPrefab).GetComponent<ActorMarker>();
            }

            _markers[t][m] = marker;

            marker.actor = member as IActor;
            // Passing false keeps the prefab's local layout under the canvas.
            marker.transform.SetParent(_rectTransform, false);
            var squadMember = member as ISquadMember;
            // Any member of another team is an enemy; on the local team a member flagged as in the
            // player's squad gets squad colors and all others get friend colors.
            if (team != _allyTeam)
                marker.SetType(MarkerTypes.Enemy);
            else if (squadMember != null && squadMember.IsInMySquad)
                marker.SetType(MarkerTypes.Squad);
            else
                marker.SetType(MarkerTypes.Friend);

            // Without a camera the marker is first placed by a later late update.
            if (_worldCamera != null)
                UpdateVisibleMarker(marker, team == _allyTeam);
        }

        void OnTeamMemberRemoved(ITeamMember member, int index, Team.Team team, Damage.DamageInfo damageInfo)
        {
            int t = team.index;
            // An index past the end has no marker, so nothing is removed.
            if (index >= _markers[t].Length) return;

            ActorMarker marker = _markers[t][index];
            if (marker != null)
            {
                // Markers from the cache carry a CachedObject and go back to it; other markers are
                // destroyed.
                var cachedObject = marker.GetComponent<CachedObject>();
                if (!ReferenceEquals(cachedObject, null))
                {
                    cachedObject.Deactivate();
                }
                else
                {
                    Destroy(marker.gameObject);
                }
            }

            // Moves the marker at index Members.Count into the freed slot and drops the last slot;
            // this relies on the team list having already shrunk, so Members.Count is the old last
            // index. Example: with 5 markers, removing index 1 leaves Count at 4, marker 4 moves
            // to slot 1 and the length becomes 4.
            _markers[t][index] = _markers[t][team.Members.Count];
            Array.Resize(ref _markers[t], _markers[t].Length - 1);
        }

        bool CheckMarkerVisiblity(ActorMarker marker)
        {
            // With no player actor the last known position is kept; before any player it comes
            // from the camera position.
            if (PlayerActor.instance != null)
                _lastPlayerPosition = PlayerActor.instance.position;

            float maxMarkerDistance;

            switch (marker.MarkerType)
            {
                case MarkerTypes.Enemy :
                    {
                        maxMarkerDistance = _maxEnemyMarkerDistance;
                        break;
                    }
                case MarkerTypes.Friend:
                    {
                        maxMarkerDistance = _maxFriendMarkerDistance;
                        break;
                    }
                case MarkerTypes.Squad:
                    {
                        maxMarkerDistance = _maxSquadMarkerDistance;
                        break;
                    }
                // A marker with any other type is never shown.
                default :
                    return false;
            }

            // Example: an enemy limit of 250000 shows enemies closer than 500 units.
            if (float.IsPositiveInfinity(maxMarkerDistance) || (marker.WorldPosition - _lastPlayerPosition).sqrMagnitude < maxMarkerDistance)
                return true;

            return false;
        }

        void UpdateVisibleMarker(ActorMarker marker, bool ally = false)
        {
            // Markers without an actor are hidden before projecting, since WorldPosition needs an
            // actor.
            if (marker.actor == null)
            {
                marker.State = ActorMarker.MarkerState.Hidden;
                return;
            }

            Vector3 position = _worldCamera.WorldToViewportPoint(marker.WorldPosition);
            position.x += _viewportOffset.x;
            position.y += _viewportOffset.y;

            // Negative z means the point is behind the camera. x is mirrored and y set to 0, which
            // sends the marker to the bottom border as off screen. Example: x 0.2 behind the
            // camera becomes 0.8.
            if (position.z < 0)
            {
                position.x = 1 - position.x;
                position.y = 0;
            }

            ActorMarker.MarkerState state;
            bool stealth = marker.CombatActor != null && !marker.CombatActor.canBeAimed();
            bool nearCenter = false;
            // The center test uses x before clamping, and only for stealthed actors or markers
            // with extra icons.
            if (stealth || marker.ShowAdditionalIcons)
                nearCenter = position.x > ViewPortLeftBorder && position.x < ViewPortRightBorder;

            // Horizontal overflow pins x to the inset and points the marker and crown at that
            // edge; the vertical checks below can still set OffScreen without changing the
            // rotation.
            if (position.x < 0)
            {
                state = ActorMarker.MarkerState.OffScreen;
                position.x = _viewportBorderOffset.x;
                marker.Rotation = LeftRotation;
                marker.CrownRotation = RightRotation;
            }
            else if (1 < position.x)
            {
                state = ActorMarker.MarkerState.OffScreen;
                position.x = 1 - _viewportBorderOffset.x;
                marker.Rotation = RightRotation;
                marker.CrownRotation = LeftRotation;
            }
            else
            {
                state = ActorMarker.MarkerState.OnScreen;
                marker.Rotation = Quaternion.identity;
                marker.CrownRotation = Quaternion.identity;
            }

            if (position.y <= 0)
            {
                state = ActorMarker.MarkerState.OffScreen;
                position.y = _viewportBorderOffset.y;
            }
            else if (1 < position.y)
            {
                state = ActorMarker.MarkerState.OffScreen;
                position.y = 1 - _viewportBorderOffset.y;
            }

            // Stealth overrides the on-screen or off-screen result, so a stealthed actor's main
            // image is hidden wherever it is.
            if (stealth)
                state = ActorMarker.MarkerState.Stealth;
            // Viewport to canvas: x 0.5 on a rect of width 1000 starting at -500 gives 0, plus the
            // base offset times _baseDistance divided by z.
            position.x = position.x * _canvasRect.width + _canvasRect.x + _markerBaseOffset.x * _baseDistance / position.z;
            position.y = position.y * _canvasRect.height + _canvasRect.y + _markerBaseOffset.y * _baseDistance / position.z;
            position.z = 1;

            marker.Position = position;
            // Allies always show the stealth icon, enemies only near the center.
            marker.IsStealthIconVisible = stealth && (ally || nearCenter);
            marker.ShowAdditionalIcons = nearCenter;
            // State is set last, so StateChangedEvent listeners see the new position and icon
            // flags.
            marker.State = state;
        }

        void OnCameraControllerChanged(Camera.ICameraController cameraController)
        {
            if (cameraController != null)
            {
                _worldCamera = cameraController.camera;
                if (PlayerActor.instance == null)
                    _lastPlayerPosition = cameraController.cameraPosition;
                // Joining the late update queue starts positioning; no markers are created here.
                ActivateMarkers();
            }
            else
            {
                _worldCamera = null;
                DeactivateMarkers();
            }
        }

        void ActivateMarkers()
        {
            UpdateQueue.AddToLateUpdateQueue(this);
        }

        /// <summary>
        /// Markers are hidden but kept, so a later camera controller resumes them.
        /// </summary>
        void DeactivateMarkers()
        {
            UpdateQueue.RemoveFromLateUpdateQueue(this);

            if (_markers == null)
                return;

            for (int i = 0; i < _markers.Length; i++)
            {
                for (int j = 0; j < _markers[i].Length; j++)
                    _markers[i][j].State = ActorMarker.MarkerState.Hidden;
            }
        }

        void DestroyMarkers()
        {
            UpdateQueue.RemoveFromLateUpdateQueue(this);

            if (_markers == null)
                return;

            for (int i = 0; i < _markers.Length; i++)
            {
                for (int j = 0; j < _markers[i].Length; j++)
                {
                    ActorMarker marker = _markers[i][j];
                    if (marker != null)
                    {
                        var cachedObject = marker.GetComponent<CachedObject>();
                        if (!ReferenceEquals(cachedObject, null))
                        {
                            cachedObject.Deactivate();
                        }
                        else
                        {
                            Destroy(marker.gameObject);
                        }
                    }
                }
                // Empty arrays stay in place, so later updates and removals find no markers.
                _markers[i] = Array<ActorMarker>.empty;
            }
        }

        void UpdateCanvasMetrics()
        {
            _canvasRect = _rectTransform.rect;
        }

        ILateUpdatable ILateUpdatable.next { get; set; }
        ILateUpdatable ILateUpdatable.prev { get; set; }
        public void DoLateUpdate()
        {
            if (_markers == null)
                return;

            // Full pass: refresh the canvas size, hide the player's own marker and any marker
            // beyond its distance limit, and position the rest.
            if (--_skipCheckDistanceCounter <= 0)
            {
                _skipCheckDistanceCounter = SkipCheckDistanceLimit;

                UpdateCanvasMetrics();

                for (int team = 0; team < _markers.Length; team++)
                {
                    Team.Team allyTeam = TeamManager.GetTeamWithIndex(team);

                    for (int member = 0, len = _markers[team].Length; member < len; member++)
                    {
                        ActorMarker marker = _markers[team][member];
                        if (marker.actor == PlayerActor.instance || !CheckMarkerVisiblity(marker))
                            marker.State = ActorMarker.MarkerState.Hidden;
                        else
                            UpdateVisibleMarker(marker, allyTeam == _allyTeam);
                    }
                }
            }
            else
            {
                for (int team = 0; team < _markers.Length; team++)
                {
                    Team.Team allyTeam = TeamManager.GetTeamWithIndex(team);

                    for (int member = 0, len = _markers[team].Length; member < len; member++)
                    {
                        ActorMarker marker = _markers[team][member];
                        // Between full passes only markers that are not hidden move, because
                        // Hidden is the lowest value; markers hidden by distance stay hidden until
                        // the next full pass.
                        if (marker.State > ActorMarker.MarkerState.Hidden)
                            UpdateVisibleMarker(marker, allyTeam == _allyTeam);
                    }
                }
            }
        }

    }
}
