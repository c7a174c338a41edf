/*
 * Draws a rotating marker for every actor of teams 0 and 1 on the battle map. Activation waits
 * until the player's team is known. OnTeamAssigned then builds per-team marker arrays, subscribes
 * to member add and remove events, and creates markers for members already present. Markers are
 * colored as enemy, player, squad or friend, and each LateUpdate moves and rotates them from the
 * actors' root positions and aiming directions. The slot of a marker in its array is taken to
 * match the member's position in the team's Members list.
 */
using GameUI;
using Game.Actor;
using Game.Team;
using Game.Damage;
using Game.Weapon;
using System;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI.Battle.Map
{
    public class MapMechs : MapComponent
    {
        /// <summary>
        /// The marker's z rotation is reduced by one of these offsets after negating the yaw; the
        /// rotated map needs a further 90 degrees.
        /// </summary>
        private const float EulerZModeOriginal = -180f;
        private const float EulerZModeRotated = -270f;
        
        /// <summary>
        /// Each team's marker array starts with this many slots and grows by this many.
        /// </summary>
        private const int _initialSize = 6;
        [SerializeField]
        private BattleUIConfig _config;

        [SerializeField]
        private GameObject _markerOrigin;    
        private Team.Team _allyTeam;
        
        private RectTransform[][] _markers;
        /// <summary>
        /// A reused vector; only its z component is ever set, so the markers rotate in the UI plane
        /// without allocating each frame.
        /// </summary>
        private Vector3 _bufferVector3;
        
        private float _eulerModeZ;
        
        protected override void Activate()
        {            
            if (!IsMapInfoValid)
            {
                // Disabling stops LateUpdate, so no markers are created or moved without a valid
                // map.
                enabled = false;
                return;
            }

            var matchDescription = Match.Match.instance;

            if (matchDescription != null)
            {
                // Initializing team info if it is possible.
                Team.Team team = matchDescription.team;
                if (team != null)
                {
                    OnTeamAssigned(team);
                }
                else
                {
                    // We need to listen for team initialization final.
                    matchDescription.TeamAssignedEvent += OnTeamAssigned;
                }
            }

            _bufferVector3 = Vector3.zero;
            
            _eulerModeZ = !MapInfo.IsRotated ? EulerZModeOriginal : EulerZModeRotated;
        }
        
        private void OnDestroy()
        {
            // Going to unsubscribe from subscribed team events.
            for (int teamIndex = 2, i = 0; i < teamIndex; i++)
            {
                var team = TeamManager.GetTeamWithIndex(i);
                if (team != null)
                {
                    team.memberAddedEvent -= OnTeamMemberAdded;
                    team.memberRemovedEvent -= OnTeamMemberRemoved;
                }
            }

            if (_markers != null)
            {
                for (int i = 0; i < _markers.Length; i++)
                {
                    for (int j = 0; j < _markers.Length; j++)
                    {
                        _markers[i][j] = null;
                    }
                }
            }
            _markerOrigin = null;
            Actor.PlayerActor.InstanceChangedEvent -= OnPlayerActorInstanceChange;
        }
        
        private void LateUpdate()
        {
            // Until a team is assigned, _markers does not exist, so there is nothing to update.
            if (_allyTeam == null)
            {
                return;
            }
            
            for (int teamIndex = 2, i = 0; i < teamIndex; i++)
            {
                // memberIndex indexes both Members and the marker array, which relies on the slot
                // order kept by OnTeamMemberRemoved.
                ReadOnlyCollection<ITeamMember> teamMembers = TeamManager.GetTeamWithIndex(i).Members;

                for (int memberIndex = 0; memberIndex < teamMembers.Count; memberIndex++)
                {
                    Actor.Actor actor = teamMembers[memberIndex] as Actor.Actor;
                    if (actor != null)
                    {
                        _markers[i][memberIndex].anchoredPosition = MapInfo.GetMapPos(actor.root.position);

                        float yEuler;
                        IAimingController aimingController = Common.Iface.FindIface<IAimingController>(actor);

                        if (aimingController != null)
                        {
                            // The aiming direction is preferred, so the marker shows where the
                            // mech aims rather than where its body faces.
                            yEuler = Quaternion.LookRotation(aimingController.currentDirection, Vector3.up).eulerAngles.y;
                        }
                        else
                        {
                            yEuler = actor.root.eulerAngles.y;
                        }

                        // World yaw turns clockwise seen from above while UI z turns
                        // counterclockwise, hence the negation. Yaw 90 gives z 90 on an unrotated
                        // map and 180 on a rotated one.
                        _bufferVector3.z = -yEuler - _eulerModeZ;
                        _markers[i][memberIndex].localEulerAngles = _bufferVector3;
					}
				}
			}
		}
        
		private void OnTeamAssigned(Team.Team allyTeam)
        {
            _allyTeam = allyTeam;

            int teamIndex = 2;

            // Exactly two teams, indices 0 and 1, get arrays.
            _markers = new RectTransform[teamIndex][];
            for (int i = 0; i < teamIndex; i++)
            {
                _markers[i] = new RectTransform[_initialSize];
                var team = TeamManager.GetTeamWithIndex(i);
                team.memberAddedEvent += OnTeamMemberAdded;
                team.memberRemovedEvent += OnTeamMemberRemoved;
                
                ReadOnlyCollection<ITeamMember> members = team.Members;
                for (int j = 0; j < members.Count; j++)
                {
                    // Members that joined before the team was assigned get markers now, through
                    // the same path as later arrivals.
                    OnTeamMemberAdded(members[j], team);
                }
            }

            Actor.PlayerActor.InstanceChangedEvent += OnPlayerActorInstanceChange;
            // Runs once for the current player so the player's marker is recolored right away.
            OnPlayerActorInstanceChange(Actor.PlayerActor.instance);
        }
        
        private void OnTeamMemberAdded(ITeamMember member, Team.Team team)
        {
            int teamIndex = team.index;
            int memberIndex = member.Index;
            
            // Resizing array of markers if needed.
            if (_markers[teamIndex].Length <= memberIndex)
            {
                // For example, with 6 slots and member index 6 the array grows to 12; a single
                // step of 6 assumes indices grow one at a time.
                Array.Resize(ref _markers[teamIndex], _markers[teamIndex].Length + _initialSize);
            }
            
            // A non-null slot holds a marker hidden by an earlier removal, which is reused instead
            // of instantiated.
            RectTransform rectTransform = _markers[teamIndex][memberIndex];

            // Setting up marker.
            if (rectTransform == null)
            {
                GameObject prefab = Instantiate(_markerOrigin.gameObject);
                // Passing false keeps the prefab's local layout under this transform.
                prefab.transform.SetParent(transform, false);
                prefab.name = string.Format("Marker_Team{0}_{1}", teamIndex, memberIndex);
			    
                rectTransform = prefab.GetComponent<RectTransform>();
                _markers[teamIndex][memberIndex] = rectTransform;
            }
 
            Image image = rectTransform.GetComponent<Image>();
            if (image != null)
            {
                if (team != _allyTeam)
                {
                    image.color = _config.EnemyColor;
                }
                else
                {
                    // The player is identified by reference. Other allies are cast to ISquadMember
                    // to choose between squad and friend colors.
                    if (ReferenceEquals(Actor.PlayerActor.instance, member))
                    {
                        image.color = _config.PlayerColor;
                    }
                    else
                    {
                        if (((ISquadMember)member).IsInMySquad)
                        {
                            image.color = _config.SquadColor;
                        } 
                        else 
                        {
                            image.color = _config.FriendColor;
                        }
                    }
                }
            }
            
            rectTransform.gameObject.SetActive(true);
        }
        
        private void OnTeamMemberRemoved(ITeamMember member, int index, Team.Team team, DamageInfo damageInfo)
        {
            int teamIndex = team.index;
            ReadOnlyCollection<ITeamMember> members = team.Members;

            // Switching named markers places and disabling member from used markers. 
            RectTransform marker = _markers[teamIndex][index];
            // The removed marker trades places with the slot at members.Count. With index 1 and
            // Count 3, slots 1 and 3 swap, and the removed marker, now in slot 3, is hidden.
            _markers[teamIndex][index] = _markers[teamIndex][members.Count];
            _markers[teamIndex][members.Count] = marker;
            
            marker.gameObject.SetActive(false);
        }
        
        private void OnPlayerActorInstanceChange(IActor actor)
        {
            // A null actor, or one that is not a team member, leaves all colors unchanged.
            if (actor == null)
            {
                return;
            }

            ITeamMember teamMember = actor as ITeamMember;
            if (teamMember == null)
            {
                return;
            }
            
            ReadOnlyCollection<ITeamMember> members = teamMember.Team.Members;
            for (int i = 0; i < members.Count; i++)
            {
                Actor.Actor actorMember = members[i] as Actor.Actor;
                if (actorMember != null && ReferenceEquals(actor, actorMember))
                {
                    // The slot index follows the member's position in Members, matching the
                    // indexing LateUpdate uses.
                    RectTransform rectTransform = _markers[teamMember.Team.index][i];
                    Image image = rectTransform.GetComponent<Image>();
                    image.color = _config.PlayerColor;
                }
            }
        }
    }
}
