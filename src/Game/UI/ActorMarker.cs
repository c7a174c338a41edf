/*
 * Keeps one HUD marker for an actor: it holds the actor, a world anchor offset, a visibility state
 * and status icons, and it recolors its images by marker type. Assigning actor moves the
 * subscription to that actor's status effect manager, recomputes the vertical anchor and refreshes
 * the bomb, armor, multi-kill and crown icons. Later status list changes keep those icons current.
 * A manager is expected to position and rotate the marker and set State; State changes and actor
 * assignment raise StateChangedEvent, which listeners such as ActorMarkerFragLeader use to refresh
 * their parts.
 */
using System;
using Game.Actor;
using Game.ActorTools;
using Game.Common;
using Game.Core;
using Game.Mail;
using Game.StatusEffects;
using Game.UI;
using Game.Utils;
using MVCS.View.PostCombat;
using Solvovel.App.Utils.Extensions;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Game.UI
{

    public class ActorMarker : MonoBehaviour, IActorDependent
    {
        /// <summary>
        /// Hidden deactivates the whole object, while Stealth keeps it active but hides the main
        /// marker image; Hidden is 0 and the lowest value.
        /// </summary>
        public enum MarkerState
        {
            Hidden = 0,
            OnScreen,
            OffScreen,
            Stealth
        }

        /// <summary>
        /// Raised when State changes through its setter, and also on every non-null actor
        /// assignment even if the state is unchanged, so listeners can read the new actor.
        /// </summary>
        public event Action StateChangedEvent;
        public event Action<MarkerTypes> MarkerTypeChanged;

        [SerializeField] private Vector3 _worldOffset;

        [SerializeField] private Image _stealth;
        [SerializeField] private Image _multiKill;
        [SerializeField] private Image _bomb;
        [SerializeField] private Image _armorLowered;
        [SerializeField] private Image _marker;
        [SerializeField] private ActorMarkerName _name;
        [SerializeField] private GameUI.BattleUIConfig _config;
        [SerializeField] private ActorMarkerFragLeader _crown;

        private MarkerState _state;
        private MarkerTypes _markerType;
        private Transform _transform;
        /// <summary>
        /// Starts as _worldOffset in Awake; its y is replaced from the actor's vertical metrics
        /// when an actor is assigned.
        /// </summary>
        private Vector3 _currentWorldOffset;
        private IActor _actor;
        private bool _isBombActive = false;
        private bool _isArmorLowered = false;
        private bool _hasMultiKillStatus = false;
        private bool _isFragLeader = false;
        /// <summary>
        /// Non-null only while this marker is subscribed to that manager's list change event; null
        /// when the actor is not a BaseCombatActor exposing a manager.
        /// </summary>
        private IStatusEffectManager _actorStatusEffectManager;

        /// <summary>
        /// Starts true, so setting true first does not touch the image; the setter writes the image
        /// only when the value differs.
        /// </summary>
        private bool _isStealthIconVisible = true;
        public MarkerState State
        {
            get { return _state; }
            set
            {
                // Setting the same state does nothing and raises no event.
                if (value == _state) return;
                SetState(value);
                if (StateChangedEvent != null)
                    StateChangedEvent();
            }
        }

        public IActor actor
        {
            get { return _actor; }
            set
            {
                if (_actor == value) return;
                // The old manager is released before the actor is replaced; otherwise it would
                // keep calling this marker.
                UnsubscribeFromActor(this.CombatActor);

                _actor = value;
                SubscribeToActor(this.CombatActor);

                if (_actor == null)
                {
                    // SetState is called directly, so hiding on a null actor raises no
                    // StateChangedEvent.
                    if (_state != MarkerState.Hidden)
                        SetState(MarkerState.Hidden);
                }
                else
                {
                    IVerticalMetrics metrics = _actor.FindIface<IVerticalMetrics>();
                    if (metrics != null)
                    {
                        float currentHeight;
                        // The first out value becomes the anchor height and the second is
                        // discarded. Example: a metric offset of 1.8 with _worldOffset.y 0.5 gives
                        // an anchor 2.3 above the actor.
                        metrics.GetVerticalOffsets(out _currentWorldOffset.y, out currentHeight);
                        _currentWorldOffset.y += _worldOffset.y;
                    }

                    // Without a manager the flags are cleared, so icons from a previous actor do
                    // not carry over.
                    if (_actorStatusEffectManager != null)
                        OnActorStatusEffectsChanged();
                    else
                    {
                        _isBombActive = false;
                        _isArmorLowered = false;
                        HasMultiKillStatus = false;
                        _crown.gameObject.SetActive(false);
                    }

                    // Raised even though State did not change, so listeners pick up the new
                    // actor's name and data.
                    StateChangedEvent.SafeInvoke();
                }
            }
        }

        /// <summary>
        /// Reads the actor's position, so an actor must be set.
        /// </summary>
        public Vector3 WorldPosition { get { return _actor.position + _currentWorldOffset; } }

        public Vector3 Position
        {
            // Uses the transform cached in Awake.
            set { _transform.localPosition = value; }
        }

        public Quaternion Rotation
        {
            set { _transform.localRotation = value; }
        }

        /// <summary>
        /// Only the off-screen crown is turned by this.
        /// </summary>
        public Quaternion CrownRotation
        {
            set
            {
                _crown.Rotation = value;
            }
        }

        public bool IsStealthIconVisible
        {
            get
            {
                return _isStealthIconVisible;
            }
            set
            {
                if (value != _isStealthIconVisible)
                {
                    _stealth.enabled = value;
                    _isStealthIconVisible = value;
                }
            }
        }

        bool HasMultiKillStatus
        {
            get
            {
                return _hasMultiKillStatus;
            }
            set
            {
                _hasMultiKillStatus = value;
                _multiKill.TrySetActive(_hasMultiKillStatus);
            }
        }

        /// <summary>
        /// The getter reports whether any extra icon applies. The setter shows each icon only when
        /// asked and its flag is set, so passing true with no active effects still shows nothing.
        /// </summary>
        public bool ShowAdditionalIcons
        {
            get
            {
                return _isBombActive || _isArmorLowered;
            }
            set
            {
                _bomb.enabled = value && _isBombActive;
                _armorLowered.enabled = value && _isArmorLowered;
            }
        }

        public BaseCombatActor CombatActor
        {
            get
            {
                return _actor as BaseCombatActor;
            }
        }

        /// <summary>
        /// The private setter fires MarkerTypeChanged only on a real change; SetType is the public
        /// way in.
        /// </summary>
        public MarkerTypes MarkerType
        {
            get
            {
                return _markerType;
            }
            private set
            {
                if (_markerType == value)
                {
                    return;
                }
                _markerType = value;
                MarkerTypeChanged.SafeInvoke(_markerType);
            }
        }
        #region unity callbacks

        void Awake()
        {
            _transform = transform;
            _currentWorldOffset = _worldOffset;

            // A marker that starts inactive keeps the default Hidden state, so its first visible
            // state reactivates it.
            if (gameObject.activeInHierarchy)
                _state = MarkerState.OnScreen;
        }

        void OnDestroy()
        {
            UnsubscribeFromActor(this.CombatActor);

            _transform = null;
            // The manager was already released above, so the setter's own unsubscribe finds
            // nothing left to remove.
            actor = null;
        }

        void SetState(MarkerState value)
        {
            // The object is toggled only on moves into or out of Hidden, not between the visible
            // states.
            if (value == MarkerState.Hidden)
                gameObject.SetActive(false);
            else if (_state == MarkerState.Hidden)
                gameObject.SetActive(true);

            // In Stealth the main image is hidden while the object stays active, which leaves the
            // stealth icon showing.
            _marker.gameObject.SetActive(value != MarkerState.Stealth);

            _state = value;
        }

        #endregion

        /// <summary>
        /// Colors are reapplied on every call, even when the type is unchanged; a value other than
        /// Friend, Enemy or Squad leaves the colors as they were.
        /// </summary>
        public void SetType(MarkerTypes type)
        {
            MarkerType = type;
            switch (type)
            {
                case MarkerTypes.Friend:
                    _marker.color = _config.FriendColor;
                    _name.SetColor(_config.FriendColor);
                    _stealth.color = _config.FriendColor;
                    _bomb.color = _config.FriendColor;
                    _armorLowered.color = _config.FriendColor;
                    _multiKill.color = _config.FriendColor;
                    break;

                case MarkerTypes.Enemy:
                    _marker.color = _config.EnemyColor;
                    _name.SetColor(_config.EnemyColor);
                    _stealth.color = _config.EnemyColor;
                    _bomb.color = _config.EnemyColor;
                    _armorLowered.color = _config.EnemyColor;
                    _multiKill.color = _config.EnemyColor;
                    break;

                case MarkerTypes.Squad:
                    _marker.color = _config.SquadColor;
                    _name.SetColor(_config.SquadColor);
                    _stealth.color = _config.SquadColor;
                    _bomb.color = _config.SquadColor;
                    _armorLowered.color = _config.SquadColor;
                    _multiKill.color = _config.SquadColor;
                    break;
            }
        }

        private void SubscribeToActor(BaseCombatActor actor)
        {
            // Only a BaseCombatActor that also implements IHas<IStatusEffectManager> yields a
            // manager; a null actor fails the cast and clears the field.
            IHas<IStatusEffectManager> statusEffectsInterface = actor as IHas<IStatusEffectManager>;
            if (statusEffectsInterface != null)
            {
                _actorStatusEffectManager = statusEffectsInterface.iface;
                _actorStatusEffectManager.StatusEffectsListChanged += OnActorStatusEffectsChanged;
            } else {
                _actorStatusEffectManager = null;
            }
        }

        private void UnsubscribeFromActor(BaseCombatActor actor)
        {
            if (_actorStatusEffectManager != null)
            {
                _actorStatusEffectManager.StatusEffectsListChanged -= OnActorStatusEffectsChanged;
                _actorStatusEffectManager = null;
            }
        }

        /// <summary>
        /// Needs _actorStatusEffectManager to be non-null; it runs only from that manager's event
        /// or after a null check.
        /// </summary>
        private void OnActorStatusEffectsChanged()
        {
            _isBombActive = _actorStatusEffectManager.IsActive(StatusEffectsEnum.Bomb);
            _isArmorLowered = _actorStatusEffectManager.IsActive(StatusEffectsEnum.ArmorLowered);
            HasMultiKillStatus = _actorStatusEffectManager.IsActive(StatusEffectsEnum.MultiKill);

            UpdateFragLeaderShip();
        }

        void UpdateFragLeaderShip()
        {
            FragLeaderStatusEffect fragLeader = _actorStatusEffectManager.GetEffectByType(StatusEffectsEnum.FragLeader) as FragLeaderStatusEffect;
            // The crown shows only for a frag leader effect with at least one frag and a place of
            // 3 or less. Example: place 4 with 10 frags hides it.
            if (fragLeader == null || fragLeader.Frags <= 0 || fragLeader.Place > 3)
            {
                _crown.gameObject.SetActive(false);
                return;
            }
            _crown.gameObject.SetActive(true);
            _crown.SetPlace(fragLeader.Place, fragLeader.Frags);
        }
    }

    /// <summary>
    /// Shows a marker's crown either at the marker or as the rotated off-screen variant, chosen by
    /// the marker's state, and never both at once.
    /// </summary>
    public class ActorMarkerFragLeader : MonoBehaviour
    {
        [SerializeField] private ActorMarker _marker;
        [SerializeField] private PostCombatFreeForAllCrown _crown;
        [SerializeField] private FreeForAllCrown _offscreenCrown;
        [SerializeField] private RectTransform _offscreenCrownTransform;

        const int VisiblePlaceCount = 3;
        private int _place;

        public void SetPlace(int place, int frags)
        {
            _place = place;
            _crown.SetPlace(place, frags);
            _offscreenCrown.SetPlace(place, frags);
            CheckOffscreenMode();
        }

        public Quaternion Rotation
        {
            set
            {
                _offscreenCrownTransform.localRotation = value;
            }
        }

        public void CheckOffscreenMode()
        {
            // Repeats the place limit of 3, so a higher place hides both crowns even after
            // SetPlace.
            bool frasLeaderVisible = _place <= VisiblePlaceCount;
            // The normal crown is used in every state other than OffScreen.
            _crown.TrySetActive(_marker.State != ActorMarker.MarkerState.OffScreen && frasLeaderVisible);
            _offscreenCrown.TrySetActive(_marker.State == ActorMarker.MarkerState.OffScreen && frasLeaderVisible);
        }

        void Start()
        {
            _marker.StateChangedEvent += OnMarkerStateChanged;
            // Syncs the crowns with the marker's state at start, since earlier changes were not
            // observed.
            OnMarkerStateChanged();
                
        }

        void OnDestroy()
        {
            if (_marker != null)
            {
                _marker.StateChangedEvent -= OnMarkerStateChanged;
            }
            _marker = null;
        }
        void OnMarkerStateChanged()
        {
            CheckOffscreenMode();
        }
    }
}
