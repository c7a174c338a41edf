/*
 * Builds a battle log for matches with bots by listening to match, team and damage events;
 * subclasses submit it. Start creates the log and hooks the match, and every team is hooked once
 * the match is in progress. Team joins become spawn events, weapon hits are accumulated per
 * attacker and victim, and removals become damage and destruction events. When the match finishes,
 * pending damage is flushed, a finish event is appended and the log is closed, after which
 * AddEvent ignores everything. SendMatchLog drops all hooks, and the result callbacks resend
 * through coroutines while results come back incomplete or failing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Parameter;
using BattleMechs.Client.Message.Battle;
using BattleMechs.Client.Message.Battle.Event;
using Game.Actor;
using Game.Common;
using Game.Damage;
using Game.Match;
using Game.Team;
using Game.Weapon;
using UnityEngine;

namespace Game.Logger
{
	public class BotMatchLogger : MatchLogger
	{
		/// <summary>
		/// One attacker's running damage against one victim, stored in _damageByPlayers by attacker
		/// id and then victim id; lastDamage and lastDamageTime hold the latest hit and its server
		/// time.
		/// </summary>
		public class MechDamageInfo
		{
			public string attackerActorId;
			public string victimActorId;
            public float accumalatedDamage;
            public float lastDamage;
            public long lastDamageTime;
		}

        /// <summary>
        /// _lastPlayerMechDamage holds the local player's missing HP after the latest weapon hit,
        /// not a sum of hits.
        /// </summary>
        protected float _lastPlayerMechDamage;
        protected BattleResult _matchResult;
        protected string _playerActorId = string.Empty;
        protected string _playerTeamId = string.Empty;
        protected string _lastMechDamagedByPlayer = string.Empty;
        protected BattleLog _log;
        protected bool _matchCompleted;
        protected bool _logClosed;
        /// <summary>
        /// _matchInterupted stops GetFinalScores and the incomplete-result resend; _awaitingLogSend
        /// keeps DelayedGetResults from running twice at once.
        /// </summary>
        protected bool _matchInterupted;
        protected bool _awaitingLogSend;
		/// <summary>
		/// Names are cached by actor id, keeping the first name seen for each id.
		/// </summary>
		protected Dictionary<string, string> _actorsNamesCache = new Dictionary<string, string>();
        protected List<BattleEvent> _matchEvents = new List<BattleEvent>();

		/// <summary>
		/// Maps attacker id to victim id to accumulated damage. An entry is removed when its victim
		/// is destroyed; at match end all entries are flushed.
		/// </summary>
		private readonly Dictionary<string, Dictionary<string, MechDamageInfo>> _damageByPlayers = new Dictionary<string, Dictionary<string, MechDamageInfo>>();
		/// <summary>
		/// Filled in OnMemberAdded; GetActorId returns null for any actor not in this map.
		/// </summary>
		private readonly Dictionary<IActor, string> _actorsIds = new Dictionary<IActor, string>();
        /// <summary>
        /// Supplies the wait for ResendLogWatchdog; reset by every response that reaches
        /// BattleResultMessageRecieved.
        /// </summary>
        private readonly Repeater _repeater = new Repeater();

		public override string playerId
		{
			get { return _playerActorId; }
		}

		public override string playerTeamId
		{
			get { return _playerTeamId; }
		}

		public override Dictionary<string, string> actorsNames
		{
			get { return _actorsNamesCache; }
		}

		public override string battleId
		{
			get { return log != null ? log.id : string.Empty; }
		}

        public override bool battleCompleted
        {
            get { return _matchCompleted; }
        }

        /// <summary>
        /// Each read copies the current event list into _log.events, so the returned log reflects
        /// events added up to that moment.
        /// </summary>
        public override BattleLog log
        {
            get
            {
                _log.events = _matchEvents.ToArray();
                return _log;
            }
        }

        public override BattleResultMessage matchResult { get; protected set; }
		public override BattleResultInfo battleResult { get; protected set; }
        public override MatchMakingType MmType { get { return MatchMakingType.Regular; } }

        /// <summary>
        /// Builds a new list on every call, in insertion order, holding the events that are T or
        /// derive from it; empty when none match.
        /// </summary>
        public override List<T> GetEvents<T>()
        {
            List<T> castedList = new List<T>();
            foreach(var matchEvent in _matchEvents)
            {
                if(matchEvent is T)
                {
                    castedList.Add(matchEvent as T);
                }
            }
            return castedList;
        }

		/// <summary>
		/// Once the log is closed, events are dropped silently. Accepted events are stamped with
		/// server time, not local time.
		/// </summary>
		protected void AddEvent (BattleEvent battleEvent)
		{
            if(_logClosed)
            {
                return;
            }
            battleEvent.millis = GetTime ();
            _matchEvents.Add (battleEvent);

		}

		/// <summary>
		/// Survives scene loads and registers itself as the global logger; OnDestroy clears that
		/// reference only if no other logger has replaced it.
		/// </summary>
		void Awake()
		{
			DontDestroyOnLoad(gameObject);
			MatchLogger.info = this;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			PlayerActor.InstanceChangedEvent -= OnPlayerInstanceChanged;

			if (MatchLogger.info == this)
			{
				MatchLogger.info = null;
			}
		}

		/// <summary>
		/// InitBattleLog must run before _log is written below. SubscribeToMatch may call
		/// OnMatchStarted at once, which emits spawn events for current team members.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			InitBattleLog();
			SubscribeToMatch();
			PlayerActor.InstanceChangedEvent += OnPlayerInstanceChanged;

			_log.matchMakingLevel = ExtractMMLevel();
		}

		protected virtual void Unsubscribe()
		{
			PlayerActor.InstanceChangedEvent -= OnPlayerInstanceChanged;
			UnsubscribeFromMatch();
			UnsubscribeFromTeams();
		}

        /// <summary>
        /// Shared by subclasses: drops all hooks so no more events arrive, then stores the player's
        /// last damage truncated to int, so 37.9 becomes 37.
        /// </summary>
        public virtual void SendMatchLog()
		{
			Unsubscribe();
			_log.lastMechDamage = (int)_lastPlayerMechDamage;
		}

		public override void GetFinalScores()
		{

		}

		public override void StopGetFinalScores()
		{
			StopAllCoroutines();
		}

		/// <summary>
		/// Any response cancels pending resend coroutines and resets the repeater. A null or
		/// incomplete result is kept and raised as intermediate, and unless the match was
		/// interrupted another send is scheduled after one second. A complete result is raised as
		/// final. Money from its TOTAL reward is tracked only when it replaces an earlier
		/// incomplete result.
		/// </summary>
		protected void BattleResultMessageRecieved(BattleResultMessage message)
		{
            _repeater.Reset();
		    StopAllCoroutines();
            _awaitingLogSend = false;

            if (message == null || !message.complete)
            {
                if (!_matchInterupted)
                {
                    StartCoroutine(DelayedGetResults());
                }
                matchResult = message;
                battleResult = FillBattleResultInfo(matchResult);
                CallIntermediateBattleResultRecievedEvent(battleResult);
                return;
            }
            else
            {
                if (matchResult != null && message != null && !matchResult.complete && message.complete)
                {
                    Reward rewardTotal = message.rewards.Find(r => r.rewardType == "TOTAL");
                    AnalyticsUtils.TrackMoneyEarnEvent("battle_reward", rewardTotal.softAmount, rewardTotal.hardAmount);
                }
                matchResult = message;
                battleResult = FillBattleResultInfo(matchResult);
                CallBattleResultRecievedEvent(battleResult);
            }
        }

        /// <summary>
        /// Returns at once if a delayed send is already pending, so overlapping requests collapse
        /// into one send.
        /// </summary>
        protected IEnumerator DelayedGetResults()
        {
            if (_awaitingLogSend)
            {
                yield break;
            }
            _awaitingLogSend = true;
            yield return new WaitForSeconds(1);
            SendMatchLog();
            _awaitingLogSend = false;
        }

        /// <summary>
        /// Waits the repeater's next timeout, then resends the whole log.
        /// </summary>
        protected IEnumerator ResendLogWatchdog()
        {
            yield return new WaitForSeconds(_repeater.NextTimeout());
            SendMatchLog();
        }

        /// <summary>
        /// The error details are not inspected; every failure schedules a watchdog resend.
        /// </summary>
        protected void BattleResultMessageError(int errorCode, ResponseError error, ErrorMessage errorMsg)
		{
            StartCoroutine(ResendLogWatchdog());
		}

		/// <summary>
		/// Result comes from _matchResult, which OnMatchFinished sets. A null message gives only
		/// that result and an empty reward list. Each reward passes through
		/// UpdateRewardActionsCount, which can set its action count from the logged events.
		/// </summary>
		protected virtual BattleResultInfo FillBattleResultInfo(BattleResultMessage battleResult)
		{
            BattleResultInfo resultInfo = new BattleResultInfo();
			resultInfo.rewards = new List<RewardInfo>();
			resultInfo.Result = _matchResult;
			if (battleResult == null)
			{
				return resultInfo;
			}
			foreach (Reward reward in battleResult.rewards)
			{
				resultInfo.rewards.Add(UpdateRewardActionsCount(new RewardInfo { serverRewardInfo = reward }));
			}
			if (battleResult.availablePremium != null)
			{
				resultInfo.premium = new RewardInfo { serverRewardInfo = battleResult.availablePremium };
			}
			resultInfo.repair = new RewardInfo { serverRewardInfo = battleResult.repair };
			resultInfo.affectedQuests = battleResult.questList;
			resultInfo.BattleChestStatusMessage = battleResult.BattleChestStatusMessage;
			return resultInfo;
		}

		protected virtual void OnMatchCreated()
		{

		}

		protected virtual void InitBattleLog()
		{
			_log = new BattleLog ();
			_log.id = "match_log";
			// The store field is filled from the build's client network platform.
			_log.store = BuildSettings.BuildInfo.CurrentConfig.ClientNetworkPlatform;
		}

		/// <summary>
		/// If the match is already in progress, its start event has already fired, so
		/// OnMatchStarted is called directly. Without a match instance nothing is hooked.
		/// </summary>
		private void SubscribeToMatch()
		{
			if (Match.Match.instance == null)
			{
				return;
			}

			Match.IMatch match = Match.Match.instance;

			match.MatchStartedEvent += OnMatchStarted;
			match.MatchFinishedEvent += OnMatchFinished;
			if (match.matchState == Match.MatchState.InProgress)
				OnMatchStarted();
		}

		private void UnsubscribeFromMatch()
		{
			if (Match.Match.instance == null)
			{
				return;
			}

			Match.IMatch match = Match.Match.instance;

			match.MatchStartedEvent -= OnMatchStarted;
			match.MatchFinishedEvent -= OnMatchFinished;
		}

		/// <summary>
		/// Teams form a ring through next: the walk starts at index 0 and stops when it gets back
		/// to it, so the ring must close. Existing members go through OnMemberAdded before the
		/// handlers are attached, so each gets a spawn event.
		/// </summary>
		private void SubscribeToTeams()
		{
			Team.Team team = TeamManager.GetTeamWithIndex(0);

			bool teamIsFinded = false;
			while(!teamIsFinded)
			{
				ReadOnlyCollection<ITeamMember> teamMembers = team.Members;

				for (int i = 0; i < teamMembers.Count; ++i)
				{
					OnMemberAdded(teamMembers[i], team);
				}

				team.memberAddedEvent += OnMemberAdded;
				team.memberRemovedEvent += OnMemberRemoved;

                Team.Team teamNet = team.next;
                team = teamNet;
                if(team == TeamManager.GetTeamWithIndex(0))
                {
                    teamIsFinded = true;
                }
            }
		}

		/// <summary>
		/// Same ring walk as SubscribeToTeams; removing a handler that was never attached leaves a
		/// C# event unchanged.
		/// </summary>
		private void UnsubscribeFromTeams()
		{
            Team.Team team = TeamManager.GetTeamWithIndex(0);

            bool teamIsFinded = false;
			while(!teamIsFinded)
			{
                team.memberAddedEvent -= OnMemberAdded;
                team.memberRemovedEvent -= OnMemberRemoved;

                Team.Team teamNet = team.next;
                team = teamNet;
                if(team == TeamManager.GetTeamWithIndex(0))
                {
                    teamIsFinded = true;
                }
			}
		}

		/// <summary>
		/// TryGetValue leaves id null for actors that are not registered.
		/// </summary>
		protected string GetActorId(IActor actor)
		{
            string id;
			_actorsIds.TryGetValue(actor, out id);
            return id;
		}

        /// <summary>
        /// Bots use their own playerId; any other actor is taken as the local player and gets
        /// Player.id.
        /// </summary>
        protected string ExtractActorId(IActor actor)
        {
            string id = string.Empty;
			IBot bot = Iface.FindIface<IBot>(actor);
			id = bot == null ? Player.id : bot.playerId;
			return id;
		}

        /// <summary>
        /// Reads the local Photon player's custom property level; 0 when it is absent.
        /// </summary>
        protected int ExtractMMLevel()
		{
            if(PhotonNetwork.player.customProperties.ContainsKey("level"))
            {
                return (int)PhotonNetwork.player.customProperties["level"];
            }
			return 0;
		}

		protected string GetMechId(IActor actor)
		{
			Mech mech = Iface.FindIface<Mech>(actor);
			return mech != null ? mech.inventoryId : string.Empty;
		}

		/// <summary>
		/// Missing HP clamped to [0, maxHP]: maxHP 100 with hp 60 gives 40, and hp -5 gives 100.
		/// Returns 0 when there is no damage controller.
		/// </summary>
		protected float GetMechDamage(IActor actor)
		{
			DamageController damageController = Iface.FindIface<DamageController>(actor);
            return damageController != null ? Mathf.Clamp(damageController.maxHP - damageController.hp, 0, damageController.maxHP) : 0;
		}

        protected string GetActorTeamId(IActor actor)
        {
            return Iface.FindIface<ITeamMember>(actor).Team.index.ToString();
        }

		protected long GetTime()
		{
			return ServerTimeUtils.currentServerTime;
		}

		/// <summary>
		/// Runs when the match enters progress, either from the event or directly from
		/// SubscribeToMatch.
		/// </summary>
		private void OnMatchStarted()
		{
			SubscribeToTeams();
			Player.AddMatchStart();
		}

        /// <summary>
        /// Summary of the local player's own damage, logged with an empty playerId.
        /// </summary>
        private void AddCollectedSelfDamage()
        {
            MechDamageEvent mde = new MechDamageEvent
            {
                playerId = string.Empty,
                totalDamage = (int)_lastPlayerMechDamage
            };
            AddEvent(mde);
        }

        /// <summary>
        /// Emits one MechDamageEvent per victim this attacker hit, then empties that attacker's
        /// victim map but keeps the attacker key.
        /// </summary>
        private void AddCollectedDamageEventsByPlayer(string attackerPlayerId)
		{
            Dictionary<string, MechDamageInfo> victimsActors = null;

            if(_damageByPlayers.TryGetValue(attackerPlayerId, out victimsActors))
            {
                foreach(var victimAcotrInfo in victimsActors)
                {
                    MechDamageEvent mde = new MechDamageEvent
                    {
                        destructorPlayerId = attackerPlayerId,
                        playerId = victimAcotrInfo.Value.victimActorId,
                        totalDamage = (int)victimAcotrInfo.Value.accumalatedDamage
                    };
                    AddEvent(mde);
                }

                victimsActors.Clear();
            }
        }

        /// <summary>
        /// Only the inner maps are cleared, so the outer dictionary does not change while it is
        /// enumerated.
        /// </summary>
        private void AddAllCollectedDamageEvents()
		{
            foreach(var attackerListInfo in _damageByPlayers)
            {
                AddCollectedDamageEventsByPlayer(attackerListInfo.Key);
            }
        }

        /// <summary>
        /// Emits and removes every attacker's entry for the destroyed victim, so each attacker's
        /// damage is logged once, ahead of the destruction event.
        /// </summary>
        private void AddMechDamagedEvent(string victimId)
        {
            foreach(var attackerListInfo in _damageByPlayers)
            {
                MechDamageInfo damagePerPlayer = null;
                if(attackerListInfo.Value.TryGetValue(victimId, out damagePerPlayer))
                {
                    MechDamageEvent mde = new MechDamageEvent
                    {
                        destructorPlayerId = damagePerPlayer.attackerActorId,
                        playerId = victimId,
                        totalDamage = (int)damagePerPlayer.accumalatedDamage
                    };
                    AddEvent(mde);

                    attackerListInfo.Value.Remove(victimId);
                }
            }
		}

		/// <summary>
		/// Draw and Victory map directly; every other state becomes LOSE.
		/// </summary>
		protected virtual BattleFinishedEvent GetMatchFinishedEvent(MatchState newMatchState)
        {
			return new BattleFinishedEvent
			{
				result = newMatchState == MatchState.Draw
						 ? BattleResult.DRAW
						 : newMatchState == MatchState.Victory ? BattleResult.WIN : BattleResult.LOSE
			};
		}

		/// <summary>
		/// Teams are unhooked first so later removals add no events. An abort sends without a
		/// finish event and closes the log after sending. Otherwise pending damage is flushed and
		/// the finish event is added before the log closes. _matchResult is stored before
		/// SendMatchLog so FillBattleResultInfo can report it.
		/// </summary>
		private void OnMatchFinished(MatchState newMatchState, MatchState prevMatchState)
		{
			UnsubscribeFromTeams();

			if (newMatchState == MatchState.Abort)
			{
                SendMatchLog();
                _logClosed = true;
				return;
			}

            AddAllCollectedDamageEvents();

			BattleFinishedEvent matchFinishedEvent = GetMatchFinishedEvent(newMatchState);

            AddEvent(matchFinishedEvent);
            _logClosed = true;
            _matchResult = matchFinishedEvent.result;
            SendMatchLog();
        }

		/// <summary>
		/// The actor id is registered before the spawn event is built, because the event reads it
		/// back through GetActorId; Dictionary.Add throws if the same actor is added twice.
		/// </summary>
		private void OnMemberAdded(ITeamMember member, Team.Team team)
		{
			IDamageController damageController = Iface.FindIface<IDamageController>(member);

			if (damageController != null)
			{
				damageController.HPChangedEvent += OnActorDamaged;
			}

			IActor actor = Iface.FindIface<IActor>(member);
            string id = ExtractActorId(actor);
			_actorsIds.Add(actor, id);

            var crit = Iface.FindIface<CritDamageController>(member);
            if (crit != null)
            {
                crit.CritEventExecutedEvent += OnCritEventAction;
            }
			if (!_actorsNamesCache.ContainsKey(id))
			{
				_actorsNamesCache.Add(id, actor.name);
			}

			SpawnEvent spawnMessage = new SpawnEvent()
			{
				playerId = GetActorId (actor),
				mechId = GetMechId(actor),
				teamId = GetActorTeamId(actor)
			};

			AddEvent (spawnMessage);
		}

		/// <summary>
		/// The crit hook is removed even for members without a damage controller; such members
		/// produce no events.
		/// </summary>
		private void OnMemberRemoved(ITeamMember member, int index, Team.Team team, DamageInfo damageInfo)
		{
            CritDamageController crit = Iface.FindIface<CritDamageController>(member);
            if (crit != null)
            {
                crit.CritEventExecutedEvent -= OnCritEventAction;
            }

            IDamageController damageController = Iface.FindIface<IDamageController>(member);

			if (damageController == null)
			{
				return;
			}
			damageController.HPChangedEvent -= OnActorDamaged;

			IActor victim = Iface.FindIface<IActor>(damageController.owner);
			IActor destructor = null;

			// If the causer is the victim's own damage controller or carries no weapon, destructor
			// stays null; with damage info present, destructorPlayerId is then left unset.
			if (damageInfo != null && damageInfo.causer != null && damageInfo.causer != damageController)
			{
				IWeapon weapon = Iface.FindIface<IWeapon>(damageInfo.causer);
				if (weapon != null)
				{
					destructor = weapon.actor;
				}
			}

			MechDestroyedEvent mde = new MechDestroyedEvent
			{
				playerId = GetActorId(victim)
			};

			// неизвестно кто нас уничтожил - значит умерли сами
			if (destructor != null)
			{
				mde.destructorPlayerId = GetActorId(destructor);
			}
            else if (damageInfo == null)
            {
                mde.destructorPlayerId = GetActorId(victim);
            }

            // Damage summaries are added before the destruction event so they come first in the
            // log. An unregistered victim has no id, so no destruction event is added.
            if(victim == PlayerActor.instance)
            {
                AddCollectedSelfDamage();
            }
            AddMechDamagedEvent(mde.playerId);

            if (!string.IsNullOrEmpty(mde.playerId))
            {
                AddEvent(mde);
            }
        }

        /// <summary>
        /// Only weapon-caused hits are counted. Two hits of 12.5 and 7.5 from one attacker leave
        /// accumalatedDamage 20 and lastDamage 7.5. A hit where either actor id is missing still
        /// updates the player damage fields but adds no entry.
        /// </summary>
        private void OnActorDamaged(IDamageController damageController, DamageInfo damageInfo)
        {
            if (damageInfo == null || damageInfo.causer == null)
            {
                return;
            }

            IWeapon weapon = Iface.FindIface<IWeapon>(damageInfo.causer);
            if (weapon != null)
            {
                IActor victim = Iface.FindIface<IActor>(damageController.owner);

                IActor attacker = weapon.actor;
                if (victim == PlayerActor.instance)
                {
                    _lastPlayerMechDamage = GetMechDamage(victim);
                }

                if (attacker != null && victim != null)
                {
                    string victimId = GetActorId(victim);
                    string attackerId = GetActorId(attacker);
                    if (attacker == PlayerActor.instance)
                    {
                        _lastMechDamagedByPlayer = GetMechId(victim);
                    }

                    if (!string.IsNullOrEmpty(victimId) && !string.IsNullOrEmpty(attackerId))
                    {
                        Dictionary<string, MechDamageInfo> victimsList = null;
                        if (!_damageByPlayers.TryGetValue(attackerId, out victimsList))
                        {
                            victimsList = new Dictionary<string, MechDamageInfo>();
                            _damageByPlayers[attackerId] = victimsList;
                        }

                        MechDamageInfo damagePerPlayer = null;
                        if (!victimsList.TryGetValue(victimId, out damagePerPlayer))
                        {
                            damagePerPlayer = new MechDamageInfo();
                            damagePerPlayer.victimActorId = victimId;
                            damagePerPlayer.attackerActorId = attackerId;
                            victimsList[victimId] = damagePerPlayer;
                        }

                        damagePerPlayer.accumalatedDamage += damageInfo.damage;
                        damagePerPlayer.lastDamage = damageInfo.damage;
                        damagePerPlayer.lastDamageTime = GetTime();
                    }
                }
            }
        }

        /// <summary>
        /// A crit is logged only when the victim's mech inventory id equals the mech the local
        /// player damaged most recently, so crits on other mechs are ignored.
        /// </summary>
        private void OnCritEventAction(IDamageController damageController, int index, int actorNr)
        {
            var victim = damageController.owner as IActor;
            var victimId = GetActorId(victim);
            var victimMechId = GetMechId(victim);

            if(_lastMechDamagedByPlayer == victimMechId)
            {
                var ev = new CriticalDamageEvent();
                ev.playerId = victimId;

                AddEvent(ev);
            }
        }

        /// <summary>
        /// Recomputes the player and team ids and resets tracked damage; nothing changes while
        /// there is no match.
        /// </summary>
        private void OnPlayerInstanceChanged(IActor player)
        {
            if(player == null || Match.Match.instance == null)
            {
                return;
            }
            string playerId = ExtractActorId(player);
            _playerActorId = playerId;
            _playerTeamId = GetActorTeamId(PlayerActor.instance);
            _lastPlayerMechDamage = 0;
        }

        /// <summary>
        /// Only MECH_DESTROYED rewards are adjusted; every other reward is returned unchanged.
        /// </summary>
        protected virtual RewardInfo UpdateRewardActionsCount(RewardInfo reward)
        {
            switch (reward.serverRewardInfo.rewardType)
            {
                case "MECH_DESTROYED":
                    return UpdateRewardKillsCount(reward);
                default:
                    return reward;
            }
        }
        protected RewardInfo UpdateRewardKillsCount(RewardInfo reward)
        {
            var destroyedEvents = GetEvents<MechDestroyedEvent>();
        	// Counts destroyed events whose destructor id is the player's and whose victim is
        	// another actor. That count becomes actionsAmount of the MECH_DESTROYED reward.
        	var offenseByPlayer = destroyedEvents.FindAll(mde => mde.destructorPlayerId == _playerActorId && mde.playerId != _playerActorId).Count;

            // With destroyed events (destructor P, victim A), (P, P) and (B, P), where P is the
            // player, the count is 1. The same RewardInfo instance is modified and returned.
            reward.actionsAmount = offenseByPlayer;

            return reward;
        }
    }
}
