/*
 * Drives a bot's high-level decisions by turning triggers into a configured behaviour kind, which
 * StartNewBehaviour turns into a behaviour object. Triggers come from game events (health drop,
 * navigation error, equipment loss, weapon readiness, zone ownership change, destruction) and from
 * polling coroutines (random timer, nearby enemies, team sizes, stuck detection, random jumps).
 * Events are wired in Awake through Init and removed in OnDestroy, but nothing runs until
 * ReactToStartMatch sets the started flag. Every request passes a shared cooldown and activity
 * check, stops the running behaviour and starts the new one after a short random delay. When a
 * behaviour ends, its callback requests defaultBehaviour again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.ObjectModel;
using Game.Mail;
using Game.Match;
using System.Collections.Generic;
using Game.Team;
using Game.Core;

[RequireComponent(typeof(BotMechController))]
#pragma warning disable CS0108 // Член скрывает унаследованный член: отсутствует ключевое слово new
#pragma warning disable CS0108 // Член скрывает унаследованный член: отсутствует ключевое слово new
public class BotBehavioursController : MonoBehaviour,
    IMailSubscriber<ZoneStateChanged> {
    /// <summary>
    /// IgnoreThisEvent makes StartNewBehaviour return with nothing changed, while DoNothing stops
    /// the running behaviour and leaves none; CaptureNearestBeacon and DefendNearestBeacon both
    /// create the same behaviour class.
    /// </summary>
    public enum BotBehaviours {
        AttackNearestEnemySafe,
        AttackNearestEnemyActive,
        KeepDistanceFromTarget,
        CaptureNearestBeacon,
        GoToRandomBeacon,
        DefendNearestBeacon,
        MoveRandomDirection,
        ShootNearestEnemy,
        DoNothing,
        IgnoreThisEvent,
         StandAndAttack,

    }

    private bool showDebug;
    [Header("On Any Behaviour End")]
    public BotBehaviours defaultBehaviour;
    [Header("On Random Behaviour")]
    public BotBehaviours randomBehaviour;
    [Header("On Weapon Lost")]
    public BotBehaviours weaponLostBehaviour;
    [Header("Start of Match")]
    public BotBehaviours onMatchStartedBehaviour;

    [Tooltip("This behaviour will activate at the moment health below triggerHealth value")]
    public BotBehaviours onHealthBelowBehaviour;

    [Tooltip("This behaviour will activate at the moment captured points count is below capturedPoints value")]
    public BotBehaviours onCapturedPointsCountBelowBehaviour;

    [Tooltip("This behaviour will activate at the moment captured points count is above capturedPoints value")]
    public BotBehaviours onCapturedPointsCountAboveBehaviour;

    [Header("On Navigation Error")]
    [Tooltip("This behaviour will activate at the moment bot cant find navigation so he have to move somethere")]
    public BotBehaviours onNavigationErrorBehaviour;

    [Header("On Bot Stuck")]
    [Tooltip("This behaviour will activate at the moment bot  moved less than stuckDetectionRadius within stuckDetectionRadius time")]
    public BotBehaviours onStuckErrorBehaviour;

    [Header("On Enemy Detected Near")]
    [Tooltip("This behaviour will activate at the moment bot detect enemy near")]
    public BotBehaviours onEnemyDetectedBehaviour;

    [Header("Jump Ability")]
    [Tooltip("Bot will try to jump within [randomJumpIntervalMin,randomJumpIntervalMax]  interval")]
    public bool useRandomJump;

    //cooldown 
    public float minTimeBetweenBehaviourChange = 2f;
    //private vars
    private BaseBotBehaviour _currentBehaviour;
    private string _lastEventName;

    //cached pointers
    private BotMechController _botController;

    /// <summary>
    /// Latches after the first drop below triggerHealth and is never cleared, so the health
    /// behaviour is requested at most once per component.
    /// </summary>
    private bool _isHealthEventWorked;
    private IKOHMatch _kohInstance;
    private KOHGame _game;
    private Transform _transform;
    /// <summary>
    /// Result of the previous enemy scan; behaviours fire only when a scan differs from it.
    /// </summary>
    private bool _enemyInRadius;

    private bool _isMatchStarted;

    /// <summary>
    /// True from the moment a delayed start is queued until DelayedStartBehaviour runs; while set,
    /// new requests replace _currentBehaviour without stopping it and queue no second start.
    /// </summary>
    private bool _isNewBehaviourSheduled;
    //configuration vars
    public float randomBehaviourIntervalMin = 20f;
    public float randomBehaviourIntervalMax = 60f;
    public float stuckDetectionRadius = 3f;
    public float enemyDetectionInterval = .5f;
    public float stuckDetectorInterval = 1f;

    public float nearEnemyDetectionRadius = 10;

    /// <summary>
    /// Upper bound in seconds of the random wait before a new behaviour starts; the lower bound is
    /// fixed at 0.1.
    /// </summary>
    [Range(0.1f, 4)] public float newBehaviourDelayRandomMax = 2;

    [Header("Health is below limit")]
    [Range(0f, 1f)]
    public float triggerHealth = 0.5f;

    [Header("Captured beacons count limit")]
    [Range(1, 5)]
    public int capturedPointsLimit = 2;

    [Header("Team members count limit")]
    [Range(1, 5)]
    public int enemyTeamMembersLimit = 2;

    [Range(1, 5)]
    public int friendTeamMembersLimit = 2;

    [Tooltip("This behaviour will activate at the moment enemy team members count is below enemyTeamMembersLimit value")]
    public BotBehaviours onEnemyTeamMembersCountBelowBehaviour = BotBehaviours.IgnoreThisEvent;

    [Tooltip("This behaviour will activate at the moment enemy team members count is above enemyTeamMembersLimit value")]
    public BotBehaviours onEnemyTeamMembersCountAboveBehaviour = BotBehaviours.IgnoreThisEvent;

    [Tooltip("This behaviour will activate at the moment friend team members count is below friendTeamMembersLimit value")]
    public BotBehaviours onFriendTeamMembersCountBelowBehaviour = BotBehaviours.IgnoreThisEvent;

    [Tooltip("This behaviour will activate at the moment friend team members count is above friendTeamMembersLimit value")]
    public BotBehaviours onFriendTeamMembersCountAboveBehaviour = BotBehaviours.IgnoreThisEvent;

    [Header("Any weapon can shoot")]
    [Tooltip("This behaviour will activate at the moment all weapons cant shoot due collision or reload")]
    public BotBehaviours onAllWeaponsCantShoot = BotBehaviours.GoToRandomBeacon;


    [Tooltip("This behaviour will activate at the moment  moment any weapon can shoot but before can't")]
    public BotBehaviours onAnyWeaponCanShoot = BotBehaviours.IgnoreThisEvent;

    [Header("On Enemy UnDetected Near")]
    [Tooltip("This behaviour will activate at the moment enemy run away from detection radius")]
    public BotBehaviours onEnemyUnDetectedBehaviour = BotBehaviours.IgnoreThisEvent;

    public float teamDetectionInterval = .5f;
    /// <summary>
    /// -1 means no sample yet; the first team scan only stores the counts and fires no behaviour.
    /// </summary>
    private int _prevEnemyTeamMembersCount = -1;
    private int _prevFriendTeamMembersCount = -1;
    /// <summary>
    /// Time of the last accepted behaviour change; -1, or any value not above zero, turns the
    /// cooldown check off, so the first request is not held back by it.
    /// </summary>
    private float _prevBehaviourTime = -1f;

    public float randomJumpIntervalMin = 20f;
    public float randomJumpIntervalMax = 60f;

    private void Awake() {
        _transform = transform;
        Init();
    }

    void OnDestroy() {
        UnSubscribeFromEvents();
        StopAllCoroutines();
    }

    /// <summary>
    /// Starts the bot when there is no KOH match or the match is already running; otherwise the
    /// match start event does it.
    /// </summary>
    public void BotActivated() {
        if (_kohInstance == null || _kohInstance.matchState == Game.Match.MatchState.InProgress) {
            ReactToStartMatch();
        }
    }

    public void Init() {

        _botController = GetComponent<BotMechController>();
        SubscribeToEvents();
    }

    private void SubscribeToEvents() {
        MailMessenger.Subscribe<ZoneStateChanged>(this);
        _kohInstance = Game.Match.Match.instance as IKOHMatch;
        if (_kohInstance != null) {
            _game = _kohInstance.kohGame;
            // A match already in progress is handled at once; otherwise the handler waits for
            // MatchStartedEvent.
            if (_kohInstance.matchState != Game.Match.MatchState.InProgress) {
                _kohInstance.MatchStartedEvent += OnMatchStartedEvent;
            }
            else {
                OnMatchStartedEvent();
            }
        }

        _botController.onHealthChanged += OnHealthChanged;
        _botController.onNavigationError += OnNavigationError;
        _botController.onDestructed += OnDestructed;
        _botController.onEquipmentLost += OnEquipmentLost;
        _botController.onCanShoot += OnAnyWeaponCanShoot;
    }

    private void UnSubscribeFromEvents() {
        MailMessenger.Unsubscribe<ZoneStateChanged>(this);
        if (_kohInstance != null) {
            _kohInstance.MatchStartedEvent -= OnMatchStartedEvent;
        }
        _botController.onHealthChanged -= OnHealthChanged;
        _botController.onNavigationError -= OnNavigationError;
        _botController.onDestructed -= OnDestructed;
        _botController.onEquipmentLost -= OnEquipmentLost;
        _botController.onCanShoot -= OnAnyWeaponCanShoot;
    }

    private void OnHealthChanged(float health) {
        // The flag is set even if the cooldown drops the request, so a dropped health event is not
        // retried.
        if (health < triggerHealth && !_isHealthEventWorked) {
            _lastEventName = "OnHealthBelowLimit";
            StartNewBehaviour(onHealthBelowBehaviour);
            _isHealthEventWorked = true;
        }
    }

    private void OnAnyWeaponCanShoot(bool canShoot) {
        _lastEventName = "OnAnyWeaponCanShoot " + canShoot;
        // With the defaults, losing every shot sends the bot to a random beacon, and regaining one
        // is ignored.
        if (canShoot) {
            StartNewBehaviour(onAnyWeaponCanShoot);
        }
        else {
            StartNewBehaviour(onAllWeaponsCantShoot);
        }
    }

    private void OnNavigationError(Vector3 target) {
        _lastEventName = "OnNavigationError " + target;
        StartNewBehaviour(onNavigationErrorBehaviour);
    }

    public void ReactToStartMatch() {
        // The flag must be set before StartNewBehaviour, which returns early while it is false,
        // and while it stays set, repeated calls do not start the watcher coroutines again.
        if (!_isMatchStarted) {
            _isMatchStarted = true;
            StartNewBehaviour(onMatchStartedBehaviour);
            StartCoroutine(RandomBehaviourCoroutine());
            StartCoroutine(EnemyDetectionCoroutine());
            StartCoroutine(TeamMemberCountCoroutine());
            StartCoroutine(IsBotStuckCoroutine());
            if (useRandomJump) {
                StartCoroutine(TryJumpCoroutine());
            }
        }
    }

    private void OnMatchStartedEvent() {
        _lastEventName = "OnMatchStartedEvent ";
        ReactToStartMatch();
    }

    public void MailReceived(ZoneStateChanged message) {
        _lastEventName = "OnZoneCaptured ";
        // Any zone change re-counts owned zones, and only strictly more than capturedPointsLimit
        // counts as above: with limit 2, owning 2 zones picks the below behaviour and owning 3 the
        // above one.
        if (MyPointsCount() > capturedPointsLimit) {
            StartNewBehaviour(onCapturedPointsCountAboveBehaviour);
        }
        else {
            StartNewBehaviour(onCapturedPointsCountBelowBehaviour);
        }
        Game.Mail.MailMessenger.MarkMessageAsRead(message);
    }

    private void OnDestructed() {
        _lastEventName = "OnDestructed ";
        // Stops the watcher coroutines, any pending delayed start and the running behaviour, and
        // clears the flags so ReactToStartMatch can start everything again on reactivation.
        StopAllCoroutines();
        if (_isNewBehaviourSheduled) {
            _currentBehaviour = null;
            _isNewBehaviourSheduled = false;
        }
        if (_currentBehaviour != null) {
            _currentBehaviour.StopBehaviour();
            _currentBehaviour = null;
        }
        _botController.StopAllActions();
        // Resetting the cooldown lets the first behaviour after reactivation start without
        // waiting.
        _prevBehaviourTime = -1f;
        _isMatchStarted = false;
        StartNewBehaviour(BotBehaviours.DoNothing);
    }

    private void OnEquipmentLost() {
        _lastEventName = "OnEquipmentLost ";
        StartNewBehaviour(weaponLostBehaviour);
    }

    private int MyPointsCount() {
        // Without a team or a KOH game the count is 0, which MailReceived treats as below the
        // limit.
        if (_botController == null || _botController.mech == null || _botController.mech.Team == null) {
            return 0;
        }
        int teamId = _botController.mech.Team.index;
        int count = 0;
        if (_game != null) {
            foreach (ICaptureZoneController capturePoint in _game.captureZoneControllers) {
                if (capturePoint.GetTeamOwnerId() == teamId) {
                    count++;
                }
            }
        }
        return count;
    }

    public void StartNewBehaviour(BotBehaviours behaviourType) {
        if (_botController == null) {
            return;
        }

        if (!_isMatchStarted) {
            return;
        }

        // With minTimeBetweenBehaviourChange 2 and the last change at 10.0, a request at 11.5 is
        // dropped (1.5 < 2) and is not retried later.
        if (_prevBehaviourTime > 0
            && (Time.time - _prevBehaviourTime) < minTimeBetweenBehaviourChange) {
            return;
        }

        // An inactive bot clears the started flag so a later BotActivated or match start can run
        // ReactToStartMatch again; the watcher loops end on their own once isBotActive is false.
        if (!_botController.isBotActive) {
            _isMatchStarted = false;
            return;
        }
        if (behaviourType == BotBehaviours.IgnoreThisEvent) {
            return;
        }

        // A behaviour still waiting for its delayed start was never started, so it is replaced by
        // overwriting instead of being stopped.
        if (_currentBehaviour != null && !_isNewBehaviourSheduled) {
            _currentBehaviour.StopBehaviour();
            _currentBehaviour = null;
        }

        // The cooldown stamp is taken only for requests that pass every filter above.
        _prevBehaviourTime = Time.time;

        switch (behaviourType) {
            case BotBehaviours.DoNothing:
                _currentBehaviour = null;
                break;
            case BotBehaviours.AttackNearestEnemyActive:
                _currentBehaviour = new BotBehaviourAttackActive();
                break;
            case BotBehaviours.AttackNearestEnemySafe:
                _currentBehaviour = new BotBehaviourAttackSafe();
                break;
            case BotBehaviours.GoToRandomBeacon:
                _currentBehaviour = new BotBehaviourGoToRandomBeacon();
                break;
            case BotBehaviours.CaptureNearestBeacon:
                _currentBehaviour = new BotBehaviourGoToNearestBeacon();
                break;
            case BotBehaviours.DefendNearestBeacon:
                _currentBehaviour = new BotBehaviourGoToNearestBeacon();
                break;
            case BotBehaviours.KeepDistanceFromTarget:
                _currentBehaviour = new BotBehaviourKeepDistance();
                break;
            case BotBehaviours.MoveRandomDirection:
                _currentBehaviour = new BotBehaviourMoveRandomDirection();
                break;
            case BotBehaviours.ShootNearestEnemy:
                _currentBehaviour = new BotBehaviourShootNearest();
                break;

            case BotBehaviours.StandAndAttack:
                _currentBehaviour = new BotBehaviourStandAndAttack();
                break;
        }
        _botController.StopAllActions();
        // Only one delayed start is queued at a time; it starts whichever behaviour is current
        // when its wait ends, and starts nothing if that is null, as after DoNothing.
        if (_botController != null && _botController.isBotActive && !_isNewBehaviourSheduled) {
            _isNewBehaviourSheduled = true;
            if (_botController.gameObject != null) {
                StartCoroutine(DelayedStartBehaviour());
            }
        }
    }

    IEnumerator DelayedStartBehaviour() {
        if (newBehaviourDelayRandomMax < .1f) {  //need to call fixedUpdate at least once
            // The clamp is written back to the field, so it also holds for later starts.
            newBehaviourDelayRandomMax = 0.15f;
        }
        // With the default max of 2, the wait is a random value between 0.1 and 2 seconds.
        float period = UnityEngine.Random.Range(0.1f, newBehaviourDelayRandomMax);
        yield return new WaitForSeconds(period);
        if (_currentBehaviour != null) {
            // Setup must come before Start, and OnBehaviourEnd is passed so that a finished
            // behaviour requests defaultBehaviour.
            _currentBehaviour.Setup(_botController);
            _currentBehaviour.Start(OnBehaviourEnd);
        }

        _isNewBehaviourSheduled = false;
    }

    void OnBehaviourEnd() {
        _lastEventName = "OnPreviousBehaviorEnded";
        StartNewBehaviour(defaultBehaviour);
    }

    IEnumerator RandomBehaviourCoroutine() {
        // The interval is drawn once per run: a draw of 35 from the default 20 to 60 range fires
        // every 35 seconds until the bot is no longer active.
        float period = UnityEngine.Random.Range(randomBehaviourIntervalMin, randomBehaviourIntervalMax);
        while (_botController.isBotActive) {
            yield return new WaitForSeconds(period);
            _lastEventName = "OnRandomBehaviour";
            StartNewBehaviour(randomBehaviour);
        }
    }

    IEnumerator EnemyDetectionCoroutine() {
        YieldInstruction period = new WaitForSeconds(enemyDetectionInterval);
        while (_botController.isBotActive) {
            yield return period;

            bool enemyDetected = false;
            // The team after the bot's own (Team.next) is scanned as the enemy team, and each
            // member is cast to Mech.
            ReadOnlyCollection<ITeamMember> enemyTeamMembers = (_botController.actor as ITeamMember).Team.next.Members;
            Vector3 curPos = _transform.position;
            // Squared distances avoid a square root: the default radius 10 is compared with 100.
            float enemyDectionRadius2 = nearEnemyDetectionRadius * nearEnemyDetectionRadius;
            for (int i = 0; i < enemyTeamMembers.Count; ++i) {
                ITeamMember teamMember = enemyTeamMembers[i];
                Mech enemyController = teamMember as Mech;
                float sqrDist = (enemyController.transform.position - curPos).sqrMagnitude;
                if (sqrDist <= enemyDectionRadius2) {
                    enemyDetected = true;
                    break;
                }
            }

            // Only changes between scans fire behaviours, and the new state is stored even when
            // the cooldown drops the request.
            if (_enemyInRadius != enemyDetected) {
                if (enemyDetected) {
                    _lastEventName = "OnEnemyDetected";
                    StartNewBehaviour(onEnemyDetectedBehaviour);
                }
                else {
                    StartNewBehaviour(onEnemyUnDetectedBehaviour);
                }
                _enemyInRadius = enemyDetected;
            }
        }
    }

    IEnumerator TeamMemberCountCoroutine() {
        YieldInstruction period = new WaitForSeconds(teamDetectionInterval);
        while (_botController.isBotActive) {
            yield return period;
            Team friendTeam = (_botController.actor as ITeamMember).Team;
            Team enemyTeam = friendTeam.next;

            int enemiesCount = enemyTeam.Members.Count;
            int friendsCount = friendTeam.Members.Count;
            if (_prevEnemyTeamMembersCount < 0) {
                _prevEnemyTeamMembersCount = enemiesCount;
            }

            if (_prevFriendTeamMembersCount < 0) {
                _prevFriendTeamMembersCount = friendsCount;
            }

            // An enemy count change takes priority: if both teams change in one scan only the
            // enemy rule runs, yet both counts are stored. With limit 2, enemies going from 3 to 2
            // give the below behaviour, since 2 is not above 2.
            if (enemiesCount != _prevEnemyTeamMembersCount) {
                if (enemiesCount > enemyTeamMembersLimit) {
                    _lastEventName = "OnEnemyTeamMembersCountAbove";
                    StartNewBehaviour(onEnemyTeamMembersCountAboveBehaviour);
                }
                else {
                    _lastEventName = "onEnemyTeamMembersCountBelow";
                    StartNewBehaviour(onEnemyTeamMembersCountBelowBehaviour);
                }
            }
            else if (friendsCount != _prevFriendTeamMembersCount) {
                if (friendsCount > friendTeamMembersLimit) {
                    _lastEventName = "onFriendTeamMembersCountAbove";
                    StartNewBehaviour(onFriendTeamMembersCountAboveBehaviour);
                }
                else {
                    _lastEventName = "onFriendTeamMembersCountBelow";
                    StartNewBehaviour(onFriendTeamMembersCountBelowBehaviour);
                }
            }

            _prevEnemyTeamMembersCount = enemiesCount;
            _prevFriendTeamMembersCount = friendsCount;
        }
    }

    IEnumerator TryJumpCoroutine() {
        while (_botController.isBotActive) {
            // A new interval is drawn on each loop, and useRandomJump is checked after the wait,
            // so clearing it ends the loop at the next wake-up.
            float period = UnityEngine.Random.Range(randomJumpIntervalMin, randomJumpIntervalMax);
            yield return new WaitForSeconds(period);
            if (!useRandomJump) {
                yield break;
            }
            // An exception from Jump is caught so the loop goes on to the next attempt.
            try {
                _botController.Jump();
            }
            catch (System.Exception) {

            }
        }
    }

    IEnumerator IsBotStuckCoroutine() {
        YieldInstruction period = new WaitForSeconds(stuckDetectorInterval);
        // prevPos starts at the world origin, so the first check measures distance from there;
        // later checks compare positions one interval apart.
        Vector3 prevPos = Vector3.zero;
        while (_botController.isBotActive) {
            yield return period;

            // With the defaults the bot counts as stuck if it moved less than 3 units in the last
            // second, and the stuck behaviour is requested on each such tick, subject to the
            // cooldown.
            if ((this._botController.transform.position - prevPos).magnitude < stuckDetectionRadius) {
                _lastEventName = "OnStuckError";
                StartNewBehaviour(onStuckErrorBehaviour);
            }
            prevPos = _botController.transform.position;
        }
    }

    /// <summary>
    /// The Conditional attributes drop calls to this method from builds where neither symbol is
    /// defined.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
    void DebugBot(string text) {
        if (showDebug) {
        }
    }
}
