/*
 * An actor that owns a damage controller found among its children, belongs to a team, can be aimed
 * at and carries squad fields. Awake claims the damage controller, and OnDestroy releases it and
 * leaves the team. StartActor can join the team tied to the object's layer. SetTeam moves the
 * object and its colliders onto that team's layer and raises TeamChangedEvent.
 */
using Game.Actor;
using Game.Common;
using Game.Damage;
using Game.Team;
using Game.Weapon;
using UnityEngine;

namespace Game.ActorTools
{
    public class BaseCombatActor : Game.Actor.Actor, IHas<IDamageController>, ITeamMember, IAimTarget, ISquadMember    
    {
        public LayerMask specialLayerMask;
        public bool shouldAddToTeamOnStart;
        /// <summary>
        /// When set, canBeAimed returns false; the stealth property exposes the same field.
        /// </summary>
        [HideInInspector] public bool _stealth = false;

        private Game.Team.Team _team;
        private IDamageController _damageController;
        private int _teamMemberIndex = -1;

        protected override void Awake()
        {
            base.Awake();
            _damageController = Iface.FindIfaceInChildren<IDamageController>(gameObject);
            if (_damageController != null)
                _damageController.owner = this;       
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (_team != null)
            {
                _team.Remove(this);
                _team = null;
            }

            if (_damageController != null)
            {
                _damageController.owner = null;
                _damageController = null;
            }            
        }

        protected override void StartActor()
        {            
            // The actor joins a team automatically only when enabled and when no team was assigned
            // before start.
            if (shouldAddToTeamOnStart && Team == null)
            {
                int layer = gameObject.layer;

                // Layer test: for layer 9 the bit is 1 << 9 = 512, and a nonzero AND with
                // specialLayerMask marks the layer as special.
                if (((1 << layer) & specialLayerMask) != 0)
                {
                    // it's a special, try to find an appropriate team in its children

                    GameObject g;
                    var colliders = GetComponentsInChildren<Collider>();

                    // Takes the layer of the first collider whose layer isn't special. If every
                    // collider is special, the layer stays special and no team is joined below.
                    for (int i = 0, n = colliders.Length; i != n; ++i)
                    {
                        g = colliders[i].gameObject;
                        layer = g.layer;
                        if ((specialLayerMask & (1 << layer)) == 0)
                            break;
                    }
                }

                if ((specialLayerMask & (1 << layer)) == 0)
                    Game.Team.TeamManager.GetTeamWithLayer(layer).Add(this);
            }

            base.StartActor();
        }

        #region IHas<T>

        IDamageController IHas<IDamageController>.iface
        {
            get { return _damageController; }
        }

        #endregion

        #region ITeamMember

        public Game.Team.Team Team
        {
            get
            {
                return _team;
            }
        }

        public void SetTeam(Game.Team.Team team)
        {
            _team = team;

            if (team != null)
            {
                int layer = team.layer;
                GameObject g = root.gameObject;
                // Objects on special layers keep their layer; the root and each collider's object
                // on any other layer are moved to the team's layer.
                if ((specialLayerMask & (1 << g.layer)) == 0)
                    g.layer = layer;

                var colliders = root.GetComponentsInChildren<Collider>();

                for (int i = 0, n = colliders.Length; i != n; ++i)
                {
                    g = colliders[i].gameObject;
                    if ((specialLayerMask & (1 << g.layer)) == 0)
                        g.layer = layer;
                }
            }

            // The event also fires when the team is set to null, though no layers change in that
            // case.
            if (TeamChangedEvent != null)
                TeamChangedEvent(team, this);
        }

        public event System.Action<Game.Team.Team, ITeamMember> TeamChangedEvent;

        int ITeamMember.Index
        {
            get
            {
                return _teamMemberIndex;
            }
            set
            {
                _teamMemberIndex = value;
            }
        }
        #endregion

        #region IAimTarget

        public virtual Vector3 aimPoint
        {
            get
            {
                // Falls back to the origin when there is no root.
                if (root == null)
                    return Vector3.zero;

                return root.localPosition;
            }
        }

        public virtual bool canBeAimed()
        {
            return !_stealth;
        }

        public bool stealth
        {
            get { return _stealth; }
            set { _stealth = value; }
        }

        #endregion

        #region ISquad Member

        [HideInInspector] public bool IsInMySquad { get; set; }       
        [HideInInspector] public string SquadId { get; set; }

        #endregion
    }
}
