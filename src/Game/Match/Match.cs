/*
 * Runs one match from a Unity scene object. It registers itself as the static instance and loads
 * the player's mechs from the garage. It checks for PreStart before starting, sets InProgress when
 * started, and sets a finish result or Abort at the end, posting every state change as mail and
 * raising events. A start-time update either starts the match at once or arms a per-frame wait
 * coroutine, and starting arms a timeout coroutine that ends the match when maxMatchDuration runs
 * out. It also tracks which mechs of the selected preset are used, blocks overlapping async spawns
 * with a lock, and hands out spawn points per team.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Game;
using BattleMechs.Client.Message;
using Game.Actor;
using Game.Core;
using Game.Damage;
using Game.Mail;
using Game.Team;
using Game.UI;
using Scripts.Utils;
using UnityEngine;

namespace Game.Match
{
    public abstract class Match : MonoBehaviour, IMatch
    {
        /// <summary>
        /// Resource paths of prefabs that Start loads and instantiates into the scene.
        /// </summary>
        [SerializeField]
        protected string[] _matchAdditiveScene;

        [SerializeField]
        private float _matchStartTimeout;
        /// <summary>
        /// Match length in seconds, counted from matchStartTime; at or below 0.01 RestartTimeout
        /// arms no timeout.
        /// </summary>
        [SerializeField]
        private float _maxMatchDuration;
        [SerializeField]
        private bool _friendlyFire;
        /// <summary>
        /// Set while a load started by GetMechBySlotIndexAsync is pending;
        /// RequestSpawnPlayerActorAsync refuses new requests meanwhile.
        /// </summary>
        protected bool _spawnLock;
        private int _maxTeamSize = MaxTeamSizeDefault;
        private MatchState _matchState;
        private Team.Team _team;
        /// <summary>
        /// Keeps a second WaitMatchStartCoroutine from starting when the start time is set again
        /// before the first one ends.
        /// </summary>
        private bool _isWaitMatchStartCoroutineRunning;
        /// <summary>
        /// Handle of the running timeout coroutine, kept so RestartTimeout can stop it before
        /// arming a new one.
        /// </summary>
        private IEnumerator _timeoutCoroutineEnumerator;
        private string _locationName;
        private const int MaxTeamSizeDefault = 6;
        private MatchMakingType _mmType;

        /// <summary>
        /// Mechs from every preset, filled once from the garage; used for preset counts, selection
        /// popups and the autospawn check.
        /// </summary>
        protected List<MechMessage> _allMechList = new List<MechMessage>(Player.garage.MechSlotsCount);
        /// <summary>
        /// Mechs of the selected preset, sorted by hangar slot in SelectMechsPreset; all slot
        /// lookups read this list.
        /// </summary>
        protected List<MechMessage> mechList = new List<MechMessage>(Player.garage.MechSlotsCount);
        /// <summary>
        /// Ids of mechs from mechList already picked this match, cleared whenever a preset is
        /// selected.
        /// </summary>
        protected List<string> _usedMechs = new List<string>(Player.garage.MechSlotsCount);

        public event Action<MechDataWrapper> OnMechResurrected;
        
        
        public abstract MatchType matchType { get; }

        protected Match() {}

        public static IMatch instance { get; private set; }

        /// <summary>
        /// Returns null when no match is registered or the registered one is not a T.
        /// </summary>
        public static T GetInstance<T>() where T : class, IMatch
        {
            return instance as T;
        }
        public virtual GameMode GameMode { get; set; }
        public virtual int MaxTeamSize {
            get { return _maxTeamSize; }
            set { _maxTeamSize = value; }
        }

        bool IMatch.IsFriendlyFireEnabled {
            get {
                return _friendlyFire;
            }
        }
        public virtual GameType GameType { get; set; }
        public MatchMakingType MmType
        {
            get { return _mmType; }
            set { _mmType = value; }
        }

        #region  IMatch implementation

        public virtual bool MatchIsConnected() { return true; }

        /// <summary>
        /// Returns null without loading while another spawn load is pending. Otherwise it starts
        /// the load through the static instance and, once the actor loads, hands it to the actor
        /// overload of RequestSpawnPlayerActor, which returns false in this class.
        /// </summary>
        public virtual MechResourceHolder RequestSpawnPlayerActorAsync(int slotIndex, string pointName)
        {
            if (_spawnLock)
            {
                return null;
            }

            MechResourceHolder holder = instance.GetMechBySlotIndexAsync(slotIndex);
            holder.OnLoaded += loaded =>
            {
                RequestSpawnPlayerActor(loaded, pointName);
            };

            return holder;
        }
        
        public virtual bool RequestSpawnPlayerActor(IActor actor, string pointName, byte[] pointsByDistance = null) { return false; }
        public virtual bool RequestSpawnPlayerActor(int slotIndex, string pointName, byte[] pointsByDistance = null) { return false; }

        // state
        public MatchState matchState {
            get { return _matchState; }
            // Every assignment posts a MatchStateChangedMailMessage, even when the value does not
            // change.
            private set {
                _matchState = value;
                MailMessenger.AddMessageToInbox(new MatchStateChangedMailMessage(value));
            }
        }

        // team
        public Team.Team team
        {
            get { return _team; }
            protected set
            {
                _team = value;
				// Listeners hear only about non-null teams, so clearing the team in OnDestroy
				// raises no event.
				if (value != null && TeamAssignedEvent != null)
					TeamAssignedEvent(value);
            }
        }

        public string locationName { get; set; }

        public event Action<Team.Team> TeamAssignedEvent;

        // time
        public event Action MatchStartedEvent;
        public event Action<MatchState, MatchState> MatchFinishedEvent;

        /// <summary>
        /// Время в секундах, через которое матч начнется, если за это время повторно не придет timeTillStart.
        /// </summary>
        public virtual float matchStartTimeout { get { return _matchStartTimeout; } }

        /// <summary>
        /// Время начала матча в realtimeSinceStartup.
        /// </summary>
        public float matchStartTime { get; private set; }

        /// <summary>
        /// Время начала матча по UTC.
        /// </summary>
        public long matchStartedLocalTime { get; private set; }

        public event Action<float> MatchStartTimeChangedEvent;

        /// <summary>
        /// Acts only in PreStart: a delay under 0.01 s starts the match now, otherwise a coroutine
        /// waits for the new start time. A coroutine already running reads the updated
        /// matchStartTime each frame, so it is not started twice.
        /// </summary>
        protected virtual void SetMatchStartTime(float startTime, float delay)
        {
            matchStartTime = startTime;
            if (MatchStartTimeChangedEvent != null)
                MatchStartTimeChangedEvent(startTime);
            if (matchState == MatchState.PreStart)
            {
                if (delay < 0.01f)
                {
                    StartMatch();
                }
                else if (!_isWaitMatchStartCoroutineRunning)
                {
                    StartCoroutine(WaitMatchStartCoroutine());
                }
            }
        }

        private IEnumerator WaitMatchStartCoroutine()
        {
            _isWaitMatchStartCoroutineRunning = true;
            // Polls once per frame rather than sleeping, so a later change to matchStartTime takes
            // effect without a restart.
            do { yield return null; }
            while (Time.realtimeSinceStartup < matchStartTime);
            _isWaitMatchStartCoroutineRunning = false;
            // The state may have changed during the wait, so the match starts only if it is still
            // in PreStart.
            if (matchState == MatchState.PreStart)
                StartMatch();
        }

        #endregion  // IMatch implementation

        #region  Settings

        public int UpdateHPTimeoutMillis { get; protected set; }
        public bool DisableClientUpdateHP { get; protected set; }
        public bool DamageCalculatedOnServer { get; protected set; }
        public bool SyncAbilityOnServer { get; protected set; }
        public bool SendRapidHits { get; protected set; }
        public bool RemoteActorPhysicsControllerOn { get; protected set; }
        public bool DamageFromPhysicalWeaponModificator { get; protected set; }

        public float maxMatchDuration { get { return _maxMatchDuration; } }

        #endregion Settings

        protected virtual void Awake() {
            // The last match to wake becomes the static instance; OnDestroy clears it only if it
            // still points here.
            instance = this;
            App.Instance.BeginContext("MatchContext");
            TeamManager.ClearTeams();

            UpdateHPTimeoutMillis = 1000;
            // Stays at Int32.MinValue until UseMech records a selected slot.
            SelectedSlot = Int32.MinValue;
        }

        protected virtual void OnDestroy() {
            App.Instance.EndContext("MatchContext");

            // Start, start-time and team subscribers are dropped before the abort check, so only
            // MatchFinishedEvent listeners hear about an abort.
            spawnPointSets = null;
            MatchStartedEvent = null;
            MatchStartTimeChangedEvent = null;
            TeamAssignedEvent = null;
            // A match destroyed while running is recorded as Abort, and finish listeners get Abort
            // with InProgress as the previous state.
            if (matchState == MatchState.InProgress) {
                matchState = MatchState.Abort;
                if (MatchFinishedEvent != null)
                    MatchFinishedEvent(MatchState.Abort, MatchState.InProgress);
            }
            MatchFinishedEvent = null;
            team = null;
            _timeoutCoroutineEnumerator = null;
            if (ReferenceEquals(instance, this))
                instance = null;

            _usedMechs.Clear();
            mechList.Clear();
            mechList = null;
            DisplayMatchStats();
        }

        protected virtual void OnApplicationPause(bool pause) {
            // On resume the remaining match time is recomputed from matchStartTime and the
            // real-time clock.
            if (!pause && matchState == MatchState.InProgress)
                RestartTimeout();
        }

        public virtual void LeaveMatch(string sceneName, int sceneIndex, LeaveMatchReason source) {
            // If source is not MatchFinished, we dont wait for results and leave quad and duels
            if(source != LeaveMatchReason.match_finished && source != LeaveMatchReason.match_finish_message)
            {
                if (SquadManager.HasActiveSquad)
                {
                    PlayerContext.SquadManager.Leave(null, null);
                }

                if (DuelManager.HasValidDuel)
                {
                    PlayerContext.DuelManager.LeaveDuel();
                }
            }

            // Hands the level controller an empty scene name and index 0 together with the leave
            // reason as text.
            ApplicationContext.LevelController.LoadScene(string.Empty, 0, null, source.ToString());
        }

        protected virtual void Start() {
            // Order matters: additive prefabs first, then the init message, then the garage load,
            // so MatchGarageLoadedMessage is posted only after _allMechList is filled.
            if (_matchAdditiveScene != null) {
                for (int i = 0; i < _matchAdditiveScene.Length; i++) {
                    Instantiate(Resources.Load(_matchAdditiveScene[i]));
                }
            }

            MailMessenger.AddMessageToInbox(new MatchInitedMessage(matchType));

            GetAvailableMechsFromGarageAdapter();

            MailMessenger.AddMessageToInbox(new MatchGarageLoadedMessage());
        }

        protected virtual void StartMatch() {
            // The timeout is armed before MatchStarted switches the state to InProgress.
            RestartTimeout();
            MatchStarted();
        }

        protected virtual void MatchStarted() {
            matchStartedLocalTime = DateTimeConverter.ConvertToUnixTime(DateTime.UtcNow);
            // Start-time listeners are dropped before MatchStartedEvent fires, so handlers that
            // subscribe to MatchStartTimeChangedEvent from inside MatchStartedEvent stay
            // subscribed.
            MatchStartTimeChangedEvent = null;
            matchState = MatchState.InProgress;
            if (MatchStartedEvent != null)
            {
                // The handlers are copied and the event cleared before the call, so each start
                // subscriber runs once, and subscriptions made during the call are kept.
                Action tempHandler = MatchStartedEvent;
                MatchStartedEvent = null;
                tempHandler();
            }
        }

        protected virtual void RestartTimeout() {
            if (_timeoutCoroutineEnumerator != null) {
                StopCoroutine(_timeoutCoroutineEnumerator);
                _timeoutCoroutineEnumerator = null;
            }
            // Example: matchStartTime 100, duration 300 and clock 250 give a 150 s coroutine; at
            // clock 401 the result is -1, so Timeout runs at once.
            if (0.01f < _maxMatchDuration) {
                float timeout = matchStartTime + _maxMatchDuration - Time.realtimeSinceStartup;
                if (0.001f < timeout) {
                    StartCoroutine(_timeoutCoroutineEnumerator = TimeoutCoroutine(timeout));
                } else {
                    Timeout();
                }
            }
        }

        private IEnumerator TimeoutCoroutine(float timeout) {
            yield return new WaitForSeconds(timeout);
            // Cleared once the wait ends, so RestartTimeout does not try to stop a coroutine that
            // has finished.
            _timeoutCoroutineEnumerator = null;
            Timeout();
        }

        protected virtual void Timeout() {
            // Ignores a timeout once the match is no longer running; the result comes from the
            // overridable CalculateTimeoutMatchResult, which gives Draw here.
            if (matchState == MatchState.InProgress) {
                MatchFinished(CalculateTimeoutMatchResult());
            }
        }

        protected virtual void MatchFinished(MatchState finishState) {
            var previousMatchState = matchState;
            matchState = finishState;
            // Finish subscribers run once, as with MatchStartedEvent; with none subscribed, the
            // match leaves directly with reason match_finished.
            if (MatchFinishedEvent != null)
            {
                Action<MatchState, MatchState> tempHandler = MatchFinishedEvent;
                MatchFinishedEvent = null;
                tempHandler(finishState, previousMatchState);
            }
            else {
                LeaveMatch(string.Empty, 0, LeaveMatchReason.match_finished);
            }
        }

        public virtual void DestroyPlayerActor() {
            // Destroys the local player's actor through its damage controller and does nothing if
            // the actor has none.
            IDamageController dc = Common.Iface.FindIface<IDamageController>(PlayerActor.instance);
            if (dc != null)
                dc.Destruct(null);
        }
        #region Match Actors

        #region Spawn Point

        public SpawnPointSet[] spawnPointSets { get; protected set; }
        public int usedSpawnPointInfo { get; set; }

        /// <summary>
        /// Set spawn points to match
        /// </summary>
        public virtual void SetSpawnPoints(SpawnPointSet[] points) {
            // Resets the per-team usage counters that SelectSpawnPoint packs into
            // usedSpawnPointInfo.
            usedSpawnPointInfo = 0;
            spawnPointSets = points;
            // Non-network matches pick a random preset; Random.Range with ints excludes the upper
            // bound, giving 0 to Length - 1.
            if (this as INetworkMatch == null)
                SpawnPresetIndex = UnityEngine.Random.Range(0, points.Length);
        }

        /// <summary>
        /// Get spawn points trasform from presetIndex
        /// </summary>
        /// <param name="presetIndex">Preset point index</param>
        public Transform[] GetSpawnPoints(int presetIndex) {

            // Returns null with no sets; an index of 0 or less, or past the end, falls back to the
            // first set.
            if (spawnPointSets == null || spawnPointSets.Length == 0)
            {
                return null;
            }

            var index = (presetIndex > 0 && presetIndex < spawnPointSets.Length ? presetIndex : 0);

            return spawnPointSets[index].spawnPoints;
        }

        public Transform GetSpawnPoint(int presetIndex, int pointIndex)
        {
            var spawnPoints = GetSpawnPoints(presetIndex);
            if (spawnPoints == null || spawnPoints.Length == 0) return null;

            // Out-of-range point indexes fall back to the set's first point, as preset indexes do.
            var index = (pointIndex > 0 && pointIndex < spawnPoints.Length ? pointIndex : 0);
            return spawnPoints[index];
        }

        public virtual void SetupTransform(IActor actor, string spawnPointName, int presetIndex, int spawnPointIndex)
        {
            var spawnPoint = GetSpawnPoint(presetIndex, spawnPointIndex);
            SetupTransform(actor, spawnPoint);
        }

        protected void SetupTransform(IActor actor, Transform spawnPoint) {
            // A null spawn point leaves the position alone, but the physics setup below still
            // runs.
            if (spawnPoint != null) {
                actor.root.localPosition = spawnPoint.position;
                actor.root.localRotation = spawnPoint.rotation;
            }

            // Physical actors get gravity turned on and rotation frozen on all axes.
            var act = actor as IPhysical;
            if (act != null) {
                var rigidbody = act.rigidbody;
                rigidbody.useGravity = true;
                rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            }
        }

        public int GetFirstTeamSpawnPoint(int teamIndex) {
            Team.Team team = TeamManager.GetTeamWithIndex(teamIndex);
            Transform[] trans = GetSpawnPoints(SpawnPresetIndex);
            // Returns the first active point on the team's layer, or 0 if none matches.
            for (int i = 0, e = trans.Length; i < e; i++) {
                GameObject go = trans[i].gameObject;
                if (go.activeSelf && go.layer == team.layer)
                    return i;
            }
            return 0;
        }

        public int SelectSpawnPoint(int teamIndex) {
            Transform[] trans = GetSpawnPoints(SpawnPresetIndex);
            if (trans != null) {
                Team.Team team = TeamManager.GetTeamWithIndex(teamIndex);
                // Each team owns a 16-bit counter in usedSpawnPointInfo starting at bit team.index
                // * 16. The counter is read as skip and then incremented, so each call for a team
                // moves on to its next matching point.
                int p = team.index << 4;
                int skip = (usedSpawnPointInfo >> p) & 0xFFFF;
                usedSpawnPointInfo += (1 << p);
                for (int i = 0, n = trans.Length; i < n; i++) {
                    GameObject go = trans[i].gameObject;
                    if (go.activeSelf && go.layer == team.layer) {
                        if (0 < skip) {
                            // Walks forward from i + 1 and wraps back to i, counting team points
                            // until skip reaches zero. Example: team points at 2 and 5 of 8 give 2
                            // for skip 0 and 5 for skip 1. Skip 2 passes 5, wraps to 2 and gives
                            // 2, so calls cycle 2, 5, 2, 5.
                            for (int c = i + 1; ; ) {
                                if (n <= c)
                                    c = i;
                                go = trans[c].gameObject;
                                if (go.activeSelf && go.layer == team.layer) {
                                    if (--skip == 0)
                                        return c;
                                }
                                ++c;
                            }
                        }
                        return i;
                    }
                }
            }
            // -1 means there are no spawn sets or no active point on the team's layer.
            return -1;
        }

        #endregion SpawnPoint

        #endregion Match Actors

        protected virtual MatchState CalculateTimeoutMatchResult() {
            return MatchState.Draw;
        }

        public int SelectedSlot { get; protected set; }

        public bool IsAvailableMechLoaded {
            get;
            protected set;
        }

        public bool HasMechsForInitialSelection
        {
            get;
            protected set;
        }

        public int mechCount {
            get;
            protected set;
        }

        public int availableMechsCount {
            get;
            protected set;
        }

        protected ICooldownPolicy _cooldownPolicy { get; set; }
        public float TimeToNextSpawn
        {
            // Zero when no cooldown policy has been set.
            get { return _cooldownPolicy != null ? _cooldownPolicy.GetCooldown(PlayerActor.instance) : 0; }
        }

        //Для попапа с выбором мех + пресет
        public virtual IActor GetMechBySlotAndPresetForSelection(int slotIndex, int presetIndex) {
            // Searches the mechs of every preset, matching both the slot and the preset index.
            var message = _allMechList.FirstOrDefault(mech => mech.hangarSlot == slotIndex && mech.presetIndex == presetIndex);
            return MechFactory.SpawnMech(message);
        }

        public virtual int GetMechsCountFromPreset(int presetIndex)
        {
            return _allMechList.Count(x => x.presetIndex == presetIndex);
        }

        public virtual int GetPresetsCount() {
            // Treats the highest preset index plus one as the count; for example, indexes 0, 0 and
            // 2 give 3. Needs at least one mech, since Max throws on an empty sequence.
            return _allMechList.Max(x => x.presetIndex) + 1;
        }

        public virtual PresetsList GetPresetsList()
        {
            // Lists every index from 0 to count - 1, including any index that has no mechs.
            var count = GetPresetsCount();
            var indexes = new int[count];
            for (int i = 0; i < count; ++i) indexes[i] = i;
            return new PresetsList(indexes);
        }

        public virtual IActor GetMechBySlotIndex(int slotIndex) {
            var message = mechList.Find(x => x.hangarSlot == slotIndex);
            // Null when the selected preset has no mech in that slot.
            if (message == null) return null;

            return MechFactory.SpawnMech(message);
        }

        public virtual MechDataWrapper GetMechDataBySlotAndPresetForSelection(int slotIndex, int presetIndex) {
            var message = _allMechList.FirstOrDefault(mech => mech.hangarSlot == slotIndex && mech.presetIndex == presetIndex);
            
            return new MechDataWrapper(message);
        }

        public virtual MechDataWrapper GetMechDataBySlotIndex(int slotIndex)
        {
            var message = mechList.Find(x => x.hangarSlot == slotIndex);
            return new MechDataWrapper(message);
        }

        public virtual MechResourceHolder GetMechBySlotIndexAsync(int slotIndex)
        {
            var message = mechList.Find(x => x.hangarSlot == slotIndex);
            if (message == null)
            {
                //  В мп лок не нужен - сообщение от аллокатора может придти в любой момент
            }

            // The lock is set whether or not a message was found, and it clears only when the
            // holder reports the load finished.
            _spawnLock = true;
            MechResourceHolder holder = MechFactory.SpawnMechAsync(message);
            holder.OnLoaded += act =>
            {
                _spawnLock = false;
            };

            return holder;
        }

        public virtual int GetSlotByMech(string mechId)
        {
            var mech = mechList.Find(x => x.id == mechId);
            // Gives 0 for an unknown id, which is the same result as a mech in slot 0.
            return mech == null ? 0 : mech.hangarSlot;
        }

        /// <summary>
        /// Мех будет выбран, но не использован до спавна
        /// </summary>
        public virtual void UseMech(int slotIndex) {
            // A used mech can be picked again only through resurrection. In that case the slot is
            // reselected and OnMechResurrected fires, while the used list and availableMechsCount
            // stay unchanged. A first pick records the mech id and lowers the available count by
            // one.
            if (IsMechAvailableForSelection(slotIndex))
            {
                if (IsMechUsed(slotIndex))
                {
                    SelectedSlot = slotIndex;

                    OnMechResurrected.SafeInvoke(GetMechDataBySlotIndex(slotIndex));
                    return;
                }
                _usedMechs.Add(FindAvailableMechBySlot(slotIndex));

                availableMechsCount -= 1;

                SelectedSlot = slotIndex;
            }
        }

        public virtual bool IsMechUnused(int slotIndex)
        {
            var mech = mechList.Find(x => x.hangarSlot == slotIndex);
            if (mech == null) return false;
            // True only if the slot holds a mech whose id is not yet in _usedMechs; an empty slot
            // gives false.
            return _usedMechs.All(x => x != mech.id);
        }

        public virtual bool IsMechAvailableForSelection(int slotIndex)
        {
            // Unused mechs are always selectable; otherwise the result depends on whether the
            // resurrection service allows a resurrection.
            return IsMechUnused(slotIndex) || MatchContext.ResurrectionService.CanResurrect();
        }

        public virtual void SelectMechsPreset(int presetIndex)
        {
            // Rebuilds mechList for the preset by probing each garage slot, then resets the counts
            // and the used list, so mechs used under an earlier preset become unused again.
            mechList.Clear();

            for (int i = 0; i < Player.garage.MechSlotsCount; ++i)
            {
                var mech = Player.garage.GetMechBySlot(i, presetIndex);
                if (mech != null) mechList.Add(mech);
            }

            mechCount = mechList.Count;

            mechList.Sort((a, b) => a.hangarSlot == b.hangarSlot ? 0 : a.hangarSlot < b.hangarSlot ? -1 : 1);
            availableMechsCount = mechList.Count;
            _usedMechs.Clear();
        }

        public void GetAvailableMechsFromGarageAdapter()
        {
            // Loads at most once per match object; later calls keep the first snapshot.
            if (IsAvailableMechLoaded)
            {
                return;
            }
            _allMechList.Clear();
            _allMechList.AddRange(Player.garage.AllPresetsMechs);
            HasMechsForInitialSelection = _allMechList.Count > 0;
            IsAvailableMechLoaded = true;
        }
        public static bool IsConnected()
        {
            // False when no match is registered, without calling into any match.
            return instance != null && instance.MatchIsConnected();
        }

        #region Settings

        public int SpawnPresetIndex { get; protected set; }

        /// <summary>
        /// True when exactly one mech exists across all presets.
        /// </summary>
        public virtual bool NeedLaunchAutospawn
        {
            get
            {
                //Single Player
                return _allMechList.Count == 1;
            }
        }

        #endregion  // Settings

        private void DisplayMatchStats() {
        }

        public virtual bool IsMechUsed(int slotIndex)
        {
            // Use is tracked by mech id, so the slot is first resolved to an id; an empty slot
            // counts as not used.
            var id = FindAvailableMechBySlot(slotIndex);

            if (id.IsNullOrEmpty())
            {
                return false;
            }

            return _usedMechs.Contains(id);
        }

        protected virtual string FindAvailableMechBySlot(int slotIndex)
        {
            //В аллокаторном режиме выбор мехов не требуется, гарантируется, что всегда будут только те мехи, которые доступны игроку
            return mechList.Find(x => x.hangarSlot == slotIndex)?.id;
        }
    }
}
