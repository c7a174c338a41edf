/*
 * Builds a battle log for the local player in a networked match and turns the server's result
 * reply into reward info. Start creates the log and hooks the match; OnMatchStarted then walks the
 * circular team ring and hooks each member's damage, crit and removal events. Those become
 * timestamped spawn, damage, destroyed, critical and finished events. Damage the local player
 * deals is summed per victim and per weapon slot, and flushed as events when a victim is removed,
 * the player dies or the match ends. Once the match finishes or aborts, the log is closed and
 * SendMatchLog runs. Incomplete result replies and errors schedule a delayed resend through the
 * repeater.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BattleMechs.Client.Api.V1.Matchmaking2;
using BattleMechs.Client.Message;
using BattleMechs.Client.Message.Battle;
using BattleMechs.Client.Message.Battle.Event;
using Game.Actor;
using Game.ActorNetwork;
using Game.Common;
using Game.Core;
using Game.Damage;
using Game.Equipment;
using Game.Match;
using Game.Match.Services.Models;
using Game.Team;
using Game.Weapon;
using UnityEngine;
namespace Game.Logger
{
	/// <summary>
	/// Registers itself as the shared MatchLogger.info in Awake, so there is one active logger per
	/// process; all match state lives in its fields.
	/// </summary>
	public class NetMatchLogger : MatchLogger
	{
		/// <summary>
		/// Damage the local player has dealt to one victim, kept in _damageByPlayerDictionary and
		/// turned into a MechDamageEvent when flushed.
		/// </summary>
		public class MechDamageInfo
		{
			public string victimActorId;

			public float accumalatedDamage;

			public float lastDamage;

			/// <summary>
			/// Server time from GetTime at the latest hit.
			/// </summary>
			public long lastDamageTime;
		}

		/// <summary>
		/// Per-slot weapon stats for the local player's mech, handed to analytics in
		/// AddCollectedDamageEvents; the -1 defaults remain when mech or slot data is not found.
		/// </summary>
		public class WeaponDamageInfo
		{
			public float damage;

			/// <summary>
			/// Null while the slot's weapon is in use; set to realtimeSinceStartup when the slot's
			/// equipment changes or the entry is flushed.
			/// </summary>
			public float? DeathTime;

			public string weaponName = string.Empty;

			public string mechName = string.Empty;

			public int mechLevel = -1;

			public int weaponLevel = -1;

			public int mechRank = -1;

			public int weaponRank = -1;

			public int presetIndex = -1;
			
			public float SpawnTime = -1f;
		}

		/// <summary>
		/// Taken from PhotonNetwork.player.ID in OnTeamAssigned and used by GetBuffInfo to look up
		/// the player's game info model.
		/// </summary>
		protected int _sessionId = -1;
		protected string _playerActorId = string.Empty;
		protected string _playerTeamId = string.Empty;
		/// <summary>
		/// Photon actor number of the local player's view, compared with the actorNr of crit
		/// events; -1 until OnPlayerInstanceChanged sets it.
		/// </summary>
		protected int _playerActorNr = -1;
		protected string _lastMechDamagedByPlayer = string.Empty;
		/// <summary>
		/// Damage taken by the local mech (maxHP minus hp, clamped), refreshed on each weapon hit
		/// it takes and reset when the player instance changes.
		/// </summary>
		protected float _lastPlayerMechDamage;

		public override string playerId
		{
			get
			{
				return this._playerActorId;
			}
		}

		public override string playerTeamId
		{
			get
			{
				return this._playerTeamId;
			}
		}

		protected Dictionary<string, string> _actorsNamesCache = new Dictionary<string, string>();
		public override Dictionary<string, string> actorsNames
		{
			get
			{
				return this._actorsNamesCache;
			}
		}

		/// <summary>
		/// Events are appended only while the log is open and are copied into the log each time the
		/// log property is read.
		/// </summary>
		protected List<BattleEvent> _matchEvents = new List<BattleEvent>();

		/// <summary>
		/// Keyed by victim network player id; an entry is removed when that victim's damage is
		/// flushed.
		/// </summary>
		readonly Dictionary<string, MechDamageInfo> _damageByPlayerDictionary = new Dictionary<string, MechDamageInfo>();

		/// <summary>
		/// Keyed by equipment slot index on the local player's mech, so every weapon component in
		/// one slot shares a single entry.
		/// </summary>
		readonly Dictionary<int, WeaponDamageInfo> _damageByWeaponDictionary = new Dictionary<int, WeaponDamageInfo>();

		/// <summary>
		/// Maps each team member's actor to its network player id; filled in OnMemberAdded.
		/// </summary>
		readonly Dictionary<IActor, string> _actorsIds = new Dictionary<IActor, string>();

		public override string battleId
		{
			get
			{
				// Reads through the log property, so asking for the id also refreshes log.events.
				return this._log != null ? this.log.id : string.Empty;
			}
		}

		protected BattleResult _matchResult;

		public override bool battleCompleted
		{
			get
			{
				return this._matchCompleted;
			}
		}

		protected bool _matchCompleted;

		protected bool _logClosed;

		protected bool _matchInterupted;

		/// <summary>
		/// Supplies the delay before each resend and counts the retries; InitBattleLog resets it.
		/// </summary>
		protected Repeater _repeater = new Repeater();

		protected int _resendMatchLogAttempts = 5;

		protected BattleLog _log;
		/// <summary>
		/// Each read snapshots the current event list into the log, so a caller sees every event
		/// added so far.
		/// </summary>
		public override BattleLog log
		{
			get
			{
				this._log.events = this._matchEvents.ToArray();
				return this._log;
			}
		}

		public override BattleResultMessage matchResult
		{
			get;
			protected set;
		}

		public override BattleResultInfo battleResult
		{
			get;
			protected set;
		}

		private Match.MatchMakingType _mmType;
		public override Match.MatchMakingType MmType
		{
			get
			{
				return _mmType;
			}
		}

		GameMode _gameMode = GameMode.CUP;

		GameType _gameType = GameType.PVP;

		string _buffInfo;
		
		/// <summary>
		/// Filters the events by runtime type and keeps their recorded order, e.g.
		/// GetEvents&lt;MechDestroyedEvent&gt;() returns only kill records.
		/// </summary>
		public override List<T> GetEvents<T>()
		{
			List<T> result = new List<T>();
			foreach(var eventItem in _matchEvents)
			{
				if(eventItem is T)
				{
					result.Add(eventItem as T);
				}
			}
			return result;
		}

		/// <summary>
		/// Events are dropped once _logClosed is set. The timestamp is the server time at the
		/// moment of adding, so flushed damage events carry the flush time rather than the hit
		/// time.
		/// </summary>
		protected void AddEvent(BattleEvent battleEvent)
		{
			if(this._logClosed)
			{
				return;
			}
			battleEvent.millis = this.GetTime();
			this._matchEvents.Add(battleEvent);
		}

		/// <summary>
		/// Survives scene loads so the result reply can still be handled after the battle scene is
		/// gone.
		/// </summary>
		void Awake()
		{
			DontDestroyOnLoad(base.gameObject);
			MatchLogger.info = this;
		}

		/// <summary>
		/// Clears the shared reference only if it still points here, so a newer logger is left
		/// registered.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			PlayerActor.InstanceChangedEvent -= OnPlayerInstanceChanged;
			if(MatchLogger.info == this)
			{
				MatchLogger.info = null;
			}
		}

		/// <summary>
		/// The log must exist before the match handlers are attached, because they write into it.
		/// The matchmaking level is copied from the Photon "level" custom property when present.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			this.InitBattleLog();
			this.SubscribeToMatch();

			PlayerActor.InstanceChangedEvent += OnPlayerInstanceChanged;
			if(PhotonNetwork.player.customProperties.ContainsKey("level"))
			{
				this._log.matchMakingLevel = (int)PhotonNetwork.player.customProperties["level"];
			}
		}

		protected virtual void Unsubscribe()
		{
			PlayerActor.InstanceChangedEvent -= OnPlayerInstanceChanged;
			this.UnsubscribeFromMatch();
			this.UnsubscribeFromTeams();
		}

		/// <summary>
		/// The base version only detaches every handler and stores the self damage, truncated to an
		/// int, e.g. 123.9 becomes 123. DelayedSendMatchLog calls it again on each retry.
		/// </summary>
		protected virtual void SendMatchLog()
		{
			Unsubscribe();
			this._log.lastMechDamage = (int)this._lastPlayerMechDamage;
		}

		public override void GetFinalScores()
		{

		}

		/// <summary>
		/// Also stops a pending resend and the MatchedFinalCoroutine wait, since all coroutines on
		/// this object are stopped.
		/// </summary>
		public override void StopGetFinalScores()
		{
			StopAllCoroutines();
		}

		/// <summary>
		/// StopAllCoroutines cancels any pending resend before deciding again. A null or incomplete
		/// reply schedules another resend unless the match was interrupted, in which case it is
		/// published as an intermediate result. A complete reply is stored and raised as the final
		/// result.
		/// </summary>
		protected void BattleResultMessageRecieved(BattleResultMessage message)
		{
			StopAllCoroutines();
			if(message == null || !message.complete)
			{
				if(!this._matchInterupted)
				{
					StartCoroutine(DelayedSendMatchLog());
				}
				else
				{
					this.matchResult = message;
					this.battleResult = FillBattleResultInfo(this.matchResult);
					CallIntermediateBattleResultRecievedEvent(this.battleResult);
				}
				return;
			}
			var previousReward = this.matchResult;
			// The money-earn event fires only when an incomplete reply was stored earlier and this
			// one is complete; a complete reply with nothing stored before is not tracked.
			if(previousReward != null && !(previousReward.complete) && (message.complete))
			{
				var totalReward = message.rewards.Find(r => r.rewardType == "TOTAL");
				AnalyticsUtils.TrackMoneyEarnEvent("battle_reward",totalReward.softAmount,totalReward.hardAmount);
			}
			this.matchResult = message;
			this.battleResult = FillBattleResultInfo(this.matchResult);
			CallBattleResultRecievedEvent(this.battleResult);
		}

		/// <summary>
		/// Waits the repeater's next timeout in seconds before sending again.
		/// </summary>
		protected IEnumerator DelayedSendMatchLog()
		{
			yield return new WaitForSeconds(this._repeater.NextTimeout());
			SendMatchLog();
		}

		protected void BattleResultMessageError(int errorCode, ResponseError error, ErrorMessage errorMsg)
		{
			StopAllCoroutines();
			// Resends while the repeat count is below _resendMatchLogAttempts (5 by default);
			// after that, the error event is raised.
			if(this._repeater.RepeatCount() < this._resendMatchLogAttempts)
			{
				StartCoroutine(DelayedSendMatchLog());
			}
			else
			{
				CallBattleResultErrorEvent();
			}
		}

		/// <summary>
		/// Result comes from _matchResult, which OnMatchFinished sets. A null message gives an
		/// empty reward list. Each reward passes through UpdateRewardActionsCount, premium is
		/// wrapped only when present, and repair is always wrapped.
		/// </summary>
		protected virtual BattleResultInfo FillBattleResultInfo(BattleResultMessage battleResult)
		{
			BattleResultInfo resultInfo = new BattleResultInfo();
			resultInfo.rewards = new List<RewardInfo>();
			resultInfo.Result = this._matchResult;
			if(battleResult == null)
			{
				return resultInfo;
			}
			foreach(var serverReward in battleResult.rewards)
			{
				resultInfo.rewards.Add(UpdateRewardActionsCount(new RewardInfo{serverRewardInfo = serverReward}));
			}
			if(battleResult.availablePremium != null)
			{
				resultInfo.premium = new RewardInfo{serverRewardInfo = battleResult.availablePremium};
			}
			resultInfo.repair = new RewardInfo{serverRewardInfo = battleResult.repair};
			resultInfo.affectedQuests = battleResult.questList;
			resultInfo.leagueResult = battleResult.League;

			resultInfo.BattleChestStatusMessage = battleResult.BattleChestStatusMessage;
			return resultInfo;
		}

		protected virtual void OnMatchCreated()
		{
		}

		/// <summary>
		/// The repeater is reset here so a new log starts its resend count from zero.
		/// </summary>
		protected virtual void InitBattleLog()
		{
			this._log = new BattleLog
			{
				id = "match_log",
				store = BuildSettings.BuildInfo.CurrentConfig.ClientNetworkPlatform
			};
			this._repeater.Reset();
		}

		void SubscribeToMatch()
		{
			// Without a match instance nothing is attached, so the team, start and finish handlers
			// never run.
			if(Match.Match.instance == null)
			{
				return;
			}
			IMatch match = Match.Match.instance;
			if(match.team != null)
			{
				// Picks up a team that was already assigned before this subscription; later
				// assignments arrive through OnTeamAssigned.
				this._playerTeamId = Match.Match.instance.team.index.ToString();
			}
			match.TeamAssignedEvent += this.OnTeamAssigned;
			match.MatchStartedEvent += this.OnMatchStarted;
			match.MatchFinishedEvent += this.OnMatchFinished;
		}

		void UnsubscribeFromMatch()
		{
			if(Match.Match.instance == null)
			{
				return;
			}
			IMatch match = Match.Match.instance;
			match.TeamAssignedEvent -= this.OnTeamAssigned;
			match.MatchStartedEvent -= this.OnMatchStarted;
			match.MatchFinishedEvent -= this.OnMatchFinished;
		}

		/// <summary>
		/// Teams form a ring linked by next, starting at index 0; the loop stops once it is back at
		/// the first team. Members already present are replayed through OnMemberAdded, so they get
		/// spawn events, before the add and remove handlers are attached.
		/// </summary>
		void SubscribeToTeams()
		{
			Team.Team team =  TeamManager.GetTeamWithIndex(0);
			Team.Team next = team;
			do
			{
				ReadOnlyCollection<ITeamMember> members = next.Members;
				for(int n = 0; n < members.Count; n++)
				{
					OnMemberAdded(members[n], next);
				}
				next.memberAddedEvent += OnMemberAdded;
				next.memberRemovedEvent += OnMemberRemoved;
				next = next.next;
			}
			while(next != team);
		}

		/// <summary>
		/// Walks the same ring as SubscribeToTeams and detaches the same two handlers.
		/// </summary>
		void UnsubscribeFromTeams()
		{
			Team.Team team =  TeamManager.GetTeamWithIndex(0);
			Team.Team next = team;
			do
			{
				next.memberAddedEvent -= this.OnMemberAdded;
				next.memberRemovedEvent -= this.OnMemberRemoved;
				next = next.next;
			}
			while(next != team);
		}

		protected string GetActorId(IActor actor)
		{
			string actorId = string.Empty;
			// On a miss, TryGetValue sets the out value to null, so an unknown actor gives null
			// rather than the initial empty string.
			this._actorsIds.TryGetValue(actor, out actorId);
			return actorId;
		}

		protected string GetMechId(IActor actor)
		{
			Mech mech = Common.Iface.FindIface<Mech>(actor);
			if(mech != null)
			{
				return mech.inventoryId;
			}
			return string.Empty;
		}

		/// <summary>
		/// Damage taken is maxHP minus hp, clamped to 0..maxHP, e.g. maxHP 1000 and hp 650 give
		/// 350, and hp above maxHP gives 0.
		/// </summary>
		protected float GetMechDamage(IActor actor)
		{
			DamageController damageController = Common.Iface.FindIface<DamageController>(actor);
			if(damageController != null)
			{
				return Mathf.Clamp(damageController.maxHP - damageController.hp, 0, damageController.maxHP);
			}
			return 0;
		}

		protected string GetActorTeamId(IActor actor)
		{
			return Common.Iface.FindIface<Game.Team.ITeamMember>(actor).Team.index.ToString();
		}

		protected long GetTime()
		{
			return ServerTimeUtils.currentServerTime;
		}

		/// <summary>
		/// Returns one list of player ids per team, in ring order from team 0.
		/// </summary>
		protected List<List<string>> GetTeamsPlayersIds()
		{
			List<List<string>> retVal = new List<List<string>>();
			Team.Team team =  TeamManager.GetTeamWithIndex(0);
			Team.Team next = team;
			do
			{
				List<string> individualTeamMembers = new List<string>();
				ReadOnlyCollection<ITeamMember> members = next.Members;
				for(int n = 0; n < members.Count; n++)
				{
					individualTeamMembers.Add(GetActorId(members[n].FindIface<IActor>()));
				}
				retVal.Add(individualTeamMembers);
				next = next.next;
			}
			while(next != team);
			return retVal;
		}
		
		/// <summary>
		/// Resolves the mech's match slot from its inventory id, then reads that slot's saved mech
		/// data.
		/// </summary>
		static ISimpleMechData GetMechDataById(string mechId)
		{
			IMatch match = Match.Match.instance;
			int slotIndex = match.GetSlotByMech(mechId);
			return match.GetMechDataBySlotIndex(slotIndex);
		}
		
		/// <summary>
		/// Linear search that returns the first entry whose key equals the slot index, or null if
		/// none matches.
		/// </summary>
		IdWithType GetEquipmentSlotByIndex(List<SlotsKeyValuePair> slots, int slotIndex)
		{
			for(int i = 0; i < slots.Count; i++)
			{
				if(slots[i].key == slotIndex)
				{
					return slots[i].value;
				}
			}
			return null;
		}

		void OnMatchStarted()
		{
			this.SubscribeToTeams();
			// The player count is recorded here at match start, and again by MatchedFinalCoroutine
			// after gameMaxOpenTimeMillis.
			this._log.matchedPlayersCount = PhotonNetwork.playerList.Length;
			this._gameMode = Match.Match.instance.GameMode;
			_gameType = Match.Match.instance.GameType;
			_mmType = Match.Match.instance.MmType;
			Player.AddMatchStart();
			StartCoroutine(MatchedFinalCoroutine(Player.serverCustomParamsData.gameMaxOpenTimeMillis));
		}

		IEnumerator MatchedFinalCoroutine(float timeout)
		{
			// Converts milliseconds to seconds, e.g. 30000 waits 30 s.
			yield return new WaitForSeconds(timeout / 1000f);
			_log.matchedFinal = PhotonNetwork.playerList.Length;
		}

		void AddCollectedSelfDamage()
		{
			// An empty playerId marks this entry as the local player's own damage taken.
			MechDamageEvent mde = new MechDamageEvent
			{
				playerId = string.Empty,
				totalDamage = (int)_lastPlayerMechDamage
			};
			this.AddEvent(mde);
		}

		/// <summary>
		/// Writes one damage event per victim, then clears the table. Weapon entries that never got
		/// a DeathTime are stamped with the current time so analytics receives an end time; the
		/// weapon table is then cleared as well.
		/// </summary>
		void AddCollectedDamageEvents()
		{
			foreach(var damageInfoPair in this._damageByPlayerDictionary)
			{
				MechDamageEvent mde = new MechDamageEvent
				{
					playerId = damageInfoPair.Value.victimActorId,
					totalDamage = (int)damageInfoPair.Value.accumalatedDamage
				};
				this.AddEvent(mde);
			}
			this._damageByPlayerDictionary.Clear();

			if(_damageByWeaponDictionary.Count > 0)
			{
				var damagesAllTime = _damageByWeaponDictionary.Values.ToArray();
				for(int i = 0; i < damagesAllTime.Length; i++)
				{
					var damage = damagesAllTime[i];
					if(!damage.DeathTime.HasValue)
						{damage.DeathTime = Time.realtimeSinceStartup;}
				}
				AnalyticsUtils.TrackWeaponStats(damagesAllTime,_gameMode,_mmType,_gameType,_buffInfo);
				_damageByWeaponDictionary.Clear();
			}
		}

		/// <summary>
		/// Draw maps to DRAW and Victory to VICTORY; every other state maps to DEFEAT.
		/// </summary>
		protected virtual BattleFinishedEvent GetMatchFinishedEvent(MatchState newMatchState)
		{
			BattleFinishedEvent mfe = new BattleFinishedEvent
			{
				result = (newMatchState == MatchState.Draw) ? BattleResult.DRAW:
						(newMatchState == MatchState.Victory) ? BattleResult.VICTORY : BattleResult.DEFEAT
			};
			return mfe;
		}

		private void OnMatchFinished(MatchState newMatchState, MatchState prevMatchState)
		{
			// Flushes pending damage while the log is still open, so those events are kept.
			this.AddCollectedDamageEvents();
			// An aborted match is sent without a finished event and is closed only after
			// SendMatchLog.
			if(newMatchState == MatchState.Abort)
			{
				SendMatchLog();
				this._logClosed = true;
				return;
			}
			var mfe = GetMatchFinishedEvent(newMatchState);
			this.AddEvent(mfe);
			// Closing before the send drops any event raised during teardown; result and buff info
			// are stored before SendMatchLog runs.
			this._logClosed = true;
			this._matchResult = mfe.result;
			this._buffInfo = GetBuffInfo();
			this.SendMatchLog();
		}

		/// <summary>
		/// Skips members without an actor. Otherwise it records the id, hooks damage and crit
		/// handlers, caches the actor's name the first time its id is seen, and adds a spawn event
		/// on every add, so a member added again gets another spawn.
		/// </summary>
		private void OnMemberAdded(ITeamMember member, Team.Team team)
		{
			IActor actor = member.FindIface<IActor>();
			if(actor == null)
			{
				return;
			}
			string actorId = actor.FindIface<INetActor>().actorNetwork.playerId;
			this._actorsIds[actor] = actorId;
			IDamageController dc = member.FindIface<IDamageController>();
			if(dc != null)
			{
				dc.Damaged += OnActorDamaged;
			}
			CritDamageController cdc = member.FindIface<CritDamageController>();
			if(cdc != null)
			{
				cdc.CritEventExecutedEvent += OnCritEventAction;
			}

			if(!this._actorsNamesCache.ContainsKey(actorId))
			{
				this._actorsNamesCache.Add(actorId,actor.name);
			}
			SpawnEvent spawn = new SpawnEvent
			{
				playerId = GetActorId(actor),
				mechId = GetMechId(actor),
				teamId = GetActorTeamId(actor)
			};
			this.AddEvent(spawn);
		}

		/// <summary>
		/// Detaches the per-member handlers and stops if the member has no damage controller.
		/// </summary>
		private void OnMemberRemoved(ITeamMember member, int index, Team.Team team, DamageInfo damageInfo)
		{
			CritDamageController cdc = member.FindIface<CritDamageController>();
			if(cdc != null)
			{
				cdc.CritEventExecutedEvent -= OnCritEventAction;
			}
			IEquipmentSlotCollection slots = member.FindIface<IEquipmentSlotCollection>();
			if(slots != null)
			{
				slots.EquipmentChangedEvent -= OnEquipmentCollectionChanged;
			}
			IDamageController dc = member.FindIface<IDamageController>();
			if(dc == null)
			{
				return;
			}
			dc.Damaged -= OnActorDamaged;

			IActor destructor = null;
			// The killer is the actor of the causing weapon, provided the causer is not the
			// victim's own damage controller.
			if(damageInfo != null && damageInfo.causer != null && damageInfo.causer != dc)
			{
				var weapon = damageInfo.causer.FindIface<IWeapon>();
				if(weapon != null)
				{
					destructor = weapon.actor;
				}
			}
			IActor destroyedActor = (dc.owner as IActor);
			string destroyedPlayerId = GetActorId(destroyedActor);
			MechDestroyedEvent mde = new MechDestroyedEvent
			{
				playerId = destroyedPlayerId
			};
			if(destructor != null)
			{
				mde.destructorPlayerId = GetActorId(destructor);
			}
			else if(damageInfo == null)
			{
				mde.destructorPlayerId = destroyedPlayerId;
			}
			// When the local player dies, every pending victim and the self damage are flushed;
			// otherwise only damage dealt to this victim is flushed.
			if(this._playerActorId == destroyedPlayerId)
			{
				this.AddCollectedDamageEvents();
				this.AddCollectedSelfDamage();
			}
			else
			{
				this.AddMechDamagedEvent(mde.playerId);
			}
			if(!string.IsNullOrEmpty(mde.playerId))
			{
				this.AddEvent(mde);
			}
		}

		/// <summary>
		/// Only weapon-caused damage counts. Hits on the local mech refresh _lastPlayerMechDamage,
		/// and hits the local player deals are summed per victim and per weapon, e.g. hits of 40
		/// then 25 on one victim leave accumulatedDamage 65 and lastDamage 25.
		/// </summary>
		private void OnActorDamaged(IDamageController damageController, DamageInfo damageInfo)
		{
			if(damageInfo == null || damageInfo.causer == null)
			{
				return;
			}
			var weapon = damageInfo.causer.FindIface<IWeapon>();
			if(weapon != null)
			{
				IActor destroyedActor = Common.Iface.FindIface<IActor>(damageController.owner);
				IActor destructor = weapon.actor;
				if(destroyedActor == PlayerActor.instance)
				{
					this._lastPlayerMechDamage = GetMechDamage(destroyedActor);
				}

				if(destructor != null && destructor == PlayerActor.instance)
				{
					if(destroyedActor != null)
					{
						string destroyedActorId = GetActorId(destroyedActor);
						this._lastMechDamagedByPlayer = GetMechId(destroyedActor);
						if(!string.IsNullOrEmpty(destroyedActorId))
						{
							MechDamageInfo info = null;
							if(!this._damageByPlayerDictionary.TryGetValue(destroyedActorId, out info))
							{
								info = new MechDamageInfo();
								info.victimActorId = destroyedActorId;
								this._damageByPlayerDictionary[destroyedActorId] = info;
							}
							info.accumalatedDamage += damageInfo.damage;
							info.lastDamage = damageInfo.damage;
							info.lastDamageTime = GetTime();
							this.AddWeaponStats(damageInfo);
						}
					}
				}
			}
		}

		
		/// <summary>
		/// Needs the causer to be an equipment component. If StartTrackingEquipedWeapons did not
		/// pre-create the slot's entry, one is created here with mech and weapon data but
		/// presetIndex left at -1.
		/// </summary>
		void AddWeaponStats(DamageInfo damageInfo)
		{
			var component = damageInfo.causer as IEquipmentComponent;
			if(component == null || component.Equipment == null)
			{
				return;
			}
			var equipment = component.Equipment;
			WeaponDamageInfo weaponInfo;
			if(!_damageByWeaponDictionary.TryGetValue(equipment.slotIndex, out weaponInfo))
			{
				weaponInfo = new WeaponDamageInfo();
				var mech = Common.Iface.FindIface<Mech>(equipment.actor);
				if(mech != null)
				{
					weaponInfo.mechName = mech.modelName;
					var data = GetMechDataById(mech.inventoryId);
					if(data != null)
					{
						weaponInfo.mechLevel = data.Level;
						weaponInfo.mechRank = data.Rank;
						var equipmentData = GetEquipmentSlotByIndex(data.Equipment, equipment.slotIndex);
						if(equipmentData != null)
						{
							weaponInfo.weaponLevel = equipmentData.level;
							weaponInfo.weaponRank = equipmentData.rank;
						}
					}
				}
				weaponInfo.weaponName = equipment.equipmentName;
				weaponInfo.SpawnTime = Time.realtimeSinceStartup;
				_damageByWeaponDictionary.Add(equipment.slotIndex, weaponInfo);
			}
			weaponInfo.damage += damageInfo.damage;
		}
		
		/// <summary>
		/// Clears the weapon table and creates one entry per slot that holds at least one weapon
		/// component; further weapons in the same slot are skipped by the ContainsKey check.
		/// </summary>
		void StartTrackingEquipedWeapons(IActor actor)
		{
			IEquipmentSlotCollection slots = actor.FindIface<IEquipmentSlotCollection>();
			if(slots == null)
			{
				return;
			}
			Mech mech = Common.Iface.FindIface<Mech>(actor);
			if(mech == null)
			{
				return;
			}
			var data = GetMechDataById(mech.inventoryId);
			if(data == null)
			{
				return;
			}
			var level = data.Level;
			var rank = data.Rank;
			var name = mech.modelName;
			_damageByWeaponDictionary.Clear();
			var savedEquipment = data.Equipment;
			for(int i = 0, l = slots.count; i < l; ++i)
			{
				IEquipment equipment = slots[i].equipment;
				if(equipment == null)
				{
					continue;
				}
				ReadOnlyArray<object> components = equipment.components;
				for(int j = 0; j < components.count; ++j)
				{
					IWeapon weapon = components[j] as IWeapon;
					if(weapon == null)
					{
						continue;
					}
					string equipmentName = equipment.equipmentName;
					if(_damageByWeaponDictionary.ContainsKey(equipment.slotIndex))
					{
						continue;
					}
					WeaponDamageInfo weaponInfo = new WeaponDamageInfo();
					weaponInfo.mechName = name;
					weaponInfo.mechLevel = level;
					weaponInfo.mechRank = rank;
					weaponInfo.weaponName = equipmentName;
					var equipmentData = GetEquipmentSlotByIndex(savedEquipment, equipment.slotIndex);
					if(equipmentData != null)
					{
						weaponInfo.weaponLevel = equipmentData.level;
						weaponInfo.weaponRank = equipmentData.rank;
					}

					weaponInfo.SpawnTime = Time.realtimeSinceStartup;
					weaponInfo.presetIndex = MatchContext.MatchPresetsService != null
						? MatchContext.MatchPresetsService.ActivePreset
						: -1;

					_damageByWeaponDictionary.Add(equipment.slotIndex, weaponInfo);
				}
			}
			// Removing before adding keeps a single handler on this collection when the player
			// instance changes again.
			slots.EquipmentChangedEvent -= OnEquipmentCollectionChanged;
			slots.EquipmentChangedEvent += OnEquipmentCollectionChanged;
		}

		/// <summary>
		/// Marks when the weapon in a slot was swapped out; a later change overwrites the time.
		/// </summary>
		private void OnEquipmentCollectionChanged(CollectionChangeInfo<IEquipment> changeInfo, IEquipmentSlot slot)
		{
			if(_damageByWeaponDictionary.ContainsKey(slot.slotIndex))
			{
				_damageByWeaponDictionary[slot.slotIndex].DeathTime = Time.realtimeSinceStartup;
			}
		}

		private void OnCritEventAction(IDamageController damageController, int index, int actorNr)
		{
			// Counts only crits whose actorNr equals the local player's actor number; the event
			// names the damaged actor.
			if(_playerActorNr != actorNr) return;
			var actor = damageController.owner as Actor.IActor;
			var actorId = GetActorId(actor);

			var battleEvent = new BattleMechs.Client.Message.Battle.Event.CriticalDamageEvent
			{
				playerId = actorId
			};
			AddEvent(battleEvent);
		}

		/// <summary>
		/// Resets the player fields, then refills them from the actor's network view: the id only
		/// when the view has an owner, and the actor number from the view. Weapon tracking then
		/// restarts for the new instance.
		/// </summary>
		private void OnPlayerInstanceChanged(IActor player)
		{
			if(player == null || Match.Match.instance == null)
			{
				return;
			}
			this._playerActorId = string.Empty;
			this._lastPlayerMechDamage = 0;
			this._playerActorNr = -1;

			INetActor netActor = player.FindIface<INetActor>();
			if(netActor == null)
			{
				return;
			}
			IActorNetwork network = netActor.actorNetwork;
			if(network == null)
			{
				return;
			}
			PhotonPlayer owner = network.photonView.owner;
			if(owner != null)
			{
				this._playerActorId = network.playerId;
			}
			if(network != null)
			{
				PhotonView photonView = network.photonView;
				if(photonView != null)
				{
					this._playerActorNr = photonView.OwnerActorNr;
				}
				
			}
			StartTrackingEquipedWeapons(player);
		}

		/// <summary>
		/// Flushes one victim's accumulated damage as an event and removes its entry; a victim with
		/// no entry adds nothing.
		/// </summary>
		private void AddMechDamagedEvent(string victimId)
		{
			MechDamageInfo info = null;
			if(this._damageByPlayerDictionary.TryGetValue(victimId, out info))
			{
				MechDamageEvent mde = new MechDamageEvent
				{
					playerId = victimId,
					totalDamage = (int)info.accumalatedDamage
				};
				this.AddEvent(mde);
				this._damageByPlayerDictionary.Remove(victimId);
			}
		}

		private void OnTeamAssigned(Team.Team team)
		{
			// The team argument is not used; the index is read from the match's current team.
			this._playerTeamId = Match.Match.instance.team.index.ToString();
			if(PhotonNetwork.player != null)
			{
				this._sessionId = PhotonNetwork.player.ID;
			}
		}

		/// <summary>
		/// Only MECH_DESTROYED rewards get an action count; other reward types are returned
		/// unchanged.
		/// </summary>
		protected virtual RewardInfo UpdateRewardActionsCount(RewardInfo reward)
		{
			switch(reward.serverRewardInfo.rewardType)
			{
				case "MECH_DESTROYED":
					return UpdateRewardKillsCount(reward);
				default:
					return reward;
			}
		}

		/// <summary>
		/// Gives an empty string when the service or the player's model is missing.
		/// </summary>
		string GetBuffInfo()
		{
			PlayerGameInfoModel playerInfoModel = MatchContext.PlayerGameInfoService != null ?
				MatchContext.PlayerGameInfoService.GetModel(this._sessionId) :
				null;
			return playerInfoModel != null ? playerInfoModel.BuffsCollectionModel.GetBuffsForAnalytics() : string.Empty;
		}

		protected RewardInfo UpdateRewardKillsCount(RewardInfo reward)
		{
			// E.g. kills of A and B by the player, plus the player's own death, give 2; a removal
			// without damage info names the victim as destructor and is excluded by the second
			// condition.
			List<MechDestroyedEvent> mechDestroyed = GetEvents<MechDestroyedEvent>();
			// The kill count counts destroyed events whose destructor is the local player and whose
			// victim is someone else, so it follows destructorPlayerId as recorded.
			int count =  mechDestroyed.FindAll(mde => (mde.destructorPlayerId == _playerActorId && mde.playerId != _playerActorId)).Count;
			reward.actionsAmount = count;
			return reward;
		}
	}

	/// <summary>
	/// Pairs a server reward with a count of actions; only UpdateRewardKillsCount sets
	/// actionsAmount.
	/// </summary>
	public class RewardInfo
	{
		public float actionsAmount;
		public Reward serverRewardInfo;
	}
}
