/*
 * Runs a king-of-the-hill match against bots on top of team elimination. A KOHGame tracks capture
 * zones and scores; a coroutine updates it every half second and finishes the match once it
 * reports a result, and a timeout forces that check. Spawns use the team base or a capture zone's
 * spawn points, chosen by a numeric name. KOHBotMatchHelper scales damage taken and dealt by the
 * player by server-supplied health bands, moving to lower bands as the player's health drops.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Game.Logger;
using Game.Match;
using Game.Actor;
using Game.Team;
using Game.Common;
using Game.Environment;
using BattleMechs.Client.Api.V1.Matchmaking2;

public class KOHBotMatch : BotTeamMatch, IKOHMatch, ICaptureZonesDependent
{
    [SerializeField]
    private MatchLogger _matchLoggerPrefab;

    private KOHGame _kohGame = new KOHGame();
    public KOHGame kohGame { get { return _kohGame; } }

    /// <summary>
    /// Copied into kohGame once in Awake; later changes only affect winScoreValue.
    /// </summary>
    public int winScore = 100;

    public int perPointRatio = 1;
    public int winScoreValue { get { return winScore; } }

    public override MatchType matchType { get { return MatchType.BotKOH; } }
    // Capture zones
    public CaptureZone[] captureZones
    {
        get
        {
            return kohGame.captureZones;
        }
        set
        {
            kohGame.captureZones = value;
        }
    }
    public event Action onForceUpdate;

    protected override void Awake()
    {
        MatchLogger.Clear();
        base.Awake();
        TeamAssignedEvent += OnTeamAssigned;
		
        kohGame.winScore = winScore;
        kohGame.perPointRatio = perPointRatio;
        kohGame.Strategy = KOHGame.WorkStrategy.ClientControlsZones;

        GameMode = GameMode.KillOrHold;
    }
	
    protected override void Start()
    {
        
        base.Start();
        // Start time is measured in realtimeSinceStartup, delayed by matchStartTimeout.
        SetMatchStartTime(Time.realtimeSinceStartup + matchStartTimeout, matchStartTimeout);
    }
	
    void OnTeamAssigned(Game.Team.Team assignedTeam)
    {
        kohGame.team = assignedTeam;
        if (_matchLoggerPrefab != null)
        {
            UnityEngine.Object.Instantiate(_matchLoggerPrefab);
            _matchLoggerPrefab = null;
        }
    }

    protected override void MatchStarted()
    {
        // Scores are reset before the base start and before the update loop begins.
        kohGame.ResetScores();
        base.MatchStarted();
        StartCoroutine(UpdateAndSyncCoroutine());
    }

    protected override void MatchFinished(MatchState finishState)
    {
        // Finishes by elimination carry no KOH reason yet, so they are tagged Kills; a reason
        // already set is kept.
        if (finishState == MatchState.Victory || finishState == MatchState.Defeat || finishState == MatchState.Draw)
        {
            if (kohGame.finishReason == KOHGame.FinishReason.None)
            kohGame.finishReason = KOHGame.FinishReason.Kills;
        }	
        base.MatchFinished(finishState);
        // Stops the score loop and any pending team destruction check before kohGame is finalized.
        StopAllCoroutines();
        kohGame.MatchFinalize();
    }

    protected override void TeamMemberRemoved(ITeamMember member, int index, Game.Team.Team team, Game.Damage.DamageInfo damageInfo)
    {
        // Removed from KOH scoring before the base checks whether the team is now empty.
        kohGame.RemoveActor(member, team);
        base.TeamMemberRemoved(member, index, team, damageInfo);
    }
	
    IEnumerator UpdateAndSyncCoroutine()
    {
        YieldInstruction periodYI = new WaitForSeconds(0.5f);

        float prevT = Time.time;

        while (true)
        {
            // dt is game time since the last pass: 0 on the first pass, then about 0.5 seconds.
            float dt = Time.time - prevT;
            prevT = Time.time;

            kohGame.Update(dt);

            CheckWinByScoreCondition(false, KOHGame.FinishReason.Scores);

            yield return periodYI;
        }
    }

    protected override void Timeout()
    {
        // Forces KOHGame to decide the result; the base Timeout is not called.
        CheckWinByScoreCondition(true, KOHGame.FinishReason.Timeout);
    }

    void CheckWinByScoreCondition(bool force, KOHGame.FinishReason reason)
    {
        // Ignored unless the match is in progress, so the loop and a timeout cannot finish it
        // twice.
        if (matchState != MatchState.InProgress)
        {
            return;
        }

        MatchState result = kohGame.CheckWinByScoreCondition(force, reason);
        if (result != MatchState.InProgress)
        {
            MatchFinished(result);
        }
    }

    public override float matchStartTimeout
    {
        get
        {
            // The server's bot start delay overrides the base value whenever server parameters are
            // present.
            return Player.serverCustomParamsData != null ? Player.serverCustomParamsData.botStartDelay : base.matchStartTimeout;
        }
    }

    /// <summary>
    /// Same steps as the BotMatch version, but spawns at pointName, which may name a capture zone.
    /// </summary>
    public override bool RequestSpawnPlayerActor(IActor actor, string pointName, byte[] pointsByDistance = null)
    {
        if (_playerActor != null)
        {
            return false;
        }
        DestroyPlayerActor();
		
        var mech = actor as Mech;
		
        var id = mech.inventoryId;
        int slot = GetSlotByMech(id);
        UseMech(slot);

        actor.name = Player.name;

        AddActorToTeam(actor, team, pointName);
        PlayerActor.instance = actor;
        if (matchState == MatchState.Prepairing)
        {
            _playerActor = actor;
            PlayerActor.instance = null;
        }
        return true;
    }

    public override void SetupTransform(IActor actor, string spawnPointName, int presetIndex, int spawnPointIndex)
    {
        Transform transform = GetSpawnPoint(spawnPointName, presetIndex, spawnPointIndex);
        if (transform != null)
        {
            actor.root.localPosition = transform.position;
            actor.root.localRotation = transform.rotation;
        }

        IPhysical physical = actor as IPhysical;

        if (physical != null)
        {
            Rigidbody rigidbody = physical.rigidbody;

            // Gravity on and all rotation frozen, so physics can move the mech but not tip it
            // over.
            rigidbody.useGravity = true;
            rigidbody.constraints = RigidbodyConstraints.FreezeRotationX |
                                    RigidbodyConstraints.FreezeRotationY |
                                    RigidbodyConstraints.FreezeRotationZ;
        }
    }

    // Может быть сетить все вот так???
    public Transform GetSpawnPoint(string spawnPointName, int presetIndex, int spawnPointIndex)
    {
        // "base" uses the team base spawn. Any other name is parsed as a capture zone index, e.g.
        // "2" uses captureZones[2], and int.Parse throws FormatException on a non-numeric name.
        if (spawnPointName.Equals("base"))
        {
            return GetSpawnPoint(presetIndex, spawnPointIndex);
        }

        int index = int.Parse(spawnPointName);

        return captureZones[index].GetSpawnPoint(presetIndex, spawnPointIndex);
    }
}

namespace Game.Match.BotMatch
{
    /// <summary>
    /// One health band: its damage factors apply while the player's health is at or above health, a
    /// fraction from 0 to 1.
    /// </summary>
    [Serializable]
    class BotMatchDamageModificator
    {
        [Range(0, 1)]
        public float health;
        [Range(0, 2)]
        public float myDamageMod = 1;
        [Range(0, 2)]
        public float enemiesDamageMod = 1;
    }

    public class KOHBotMatchHelper : MonoBehaviour
    {
        [SerializeField]
        private BotMatchDamageModificator[] _limits;
        /// <summary>
        /// Null without server parameters, which leaves the helper disabled.
        /// </summary>
        public static BattleMechs.Client.Message.BotGameDamageModifiers BotGameDamageModifiers
        {
            get
            {
                return Player.serverCustomParamsData != null ? Player.serverCustomParamsData.botGameDamageModifiers : null;
            }
        }
        private Damage.IDamageController playerDamageController;

        /// <summary>
        /// Band currently applied to the player, set once a player actor is known.
        /// </summary>
        private BotMatchDamageModificator _current;
		
        protected void Start()
        {
            if (BotGameDamageModifiers == null)
            {
                enabled = false;
                return;
            }
            var rangeModifiers = BotGameDamageModifiers.rangeModifiers;
            if (_limits.Length != rangeModifiers.Count)
            {
                Array.Resize(ref _limits, rangeModifiers.Count);
            }
            for (int i = 0; i < rangeModifiers.Count; i++)
            {
                if (_limits[i] == null)
                {
                    _limits[i] = new BotMatchDamageModificator();
                }
                // Each band's lower bound is the next band's fromHpPercent, and the last band's is
                // 0. With ranges from 100% (income 100) and 50% (income 150), band 0 gets health
                // 0.5 and factor 1.0, and band 1 gets 0 and 1.5.
                float lowLimit = i + 1 < rangeModifiers.Count ? rangeModifiers[i + 1].fromHpPercent : 0;
                _limits[i].health = lowLimit / 100;
                // Income scales damage taken by the player and outcome scales damage dealt by the
                // player, both given in percent.
                _limits[i].myDamageMod = rangeModifiers[i].incomePercent / 100f;
                _limits[i].enemiesDamageMod = rangeModifiers[i].outcomePercent / 100f;
            }
            // With zero server ranges, _limits ends up empty and the helper disables itself.
            if (_limits == null || _limits.Length == 0)
            {
                enabled = false;
                return;
            }
            for (int i = 0; i < 2; ++i)
            {
                Team.Team t = TeamManager.GetTeamWithIndex(i);
                ReadOnlyCollection<ITeamMember> members = t.Members;
                // Later members are hooked through the events and existing members directly,
                // covering members of both teams.
                t.memberAddedEvent += OnTeamMemberAdded;
                t.memberRemovedEvent += OnTeamMemberRemoved;
                for (int j = 0; j < members.Count; ++j)
                {
                    OnTeamMemberAdded(members[j], t);
                }
            }

            PlayerActor.InstanceChangedEvent += PlayerActorChanged;

        }

        protected void OnDestroy()
        {
            for (int i = 0; i < 2; ++i)
            {
                Team.Team t = TeamManager.GetTeamWithIndex(i);
                ReadOnlyCollection<ITeamMember> members = t.Members;
                t.memberAddedEvent -= OnTeamMemberAdded;
                t.memberRemovedEvent -= OnTeamMemberRemoved;
                for (int j = 0; j < members.Count; ++j)
                {
                    // Detaches each remaining member, passing placeholder index and damage info.
                    OnTeamMemberRemoved(members[j], -1, t, null);
                }
            }

            PlayerActor.InstanceChangedEvent -= PlayerActorChanged;

            if (playerDamageController != null)
            {
                playerDamageController.HPChangedEvent -= OnPlayerHPChanged;
            }
        }



        private void OnTeamMemberAdded(ITeamMember member, Team.Team team)
        {
            Damage.IDamageController damageController = Common.Iface.FindIface<Damage.IDamageController>(member);

            if (damageController != null)
            {
                damageController.WillHPChangeEvent += OnWillHPChangeEvent;
            }
        }

        private void OnTeamMemberRemoved(ITeamMember member, int index, Team.Team team, Damage.DamageInfo damageInfo)
        {
            Damage.IDamageController damageController = Common.Iface.FindIface<Damage.IDamageController>(member);

            if (damageController != null)
            {
                damageController.WillHPChangeEvent -= OnWillHPChangeEvent;
            }
        }

        private void OnWillHPChangeEvent(Damage.IDamageController damageController, Damage.DamageInfo damageInfo)
        {
            if (damageInfo == null)
            {
                return;
            }
            // No player actor yet means no band, so damage passes unchanged.
            if (playerDamageController == null)
            {
                return;
            }
            // Damage to the player's own actor is scaled by the income factor, e.g. 20 damage at
            // 1.5 becomes 30.
            if (ReferenceEquals(playerDamageController.owner, damageController.owner))
            {
                damageInfo.damage *= _current.myDamageMod;
                return;
            }

            // Otherwise only damage caused by a component of the player's actor is scaled, by the
            // outcome factor; damage between bots stays unchanged.
            BehaviourActorComponent actorComponent = damageInfo.causer as BehaviourActorComponent;
            if (actorComponent != null)
            {
                IActor actor = actorComponent.actor;
                if (ReferenceEquals(playerDamageController.owner, actor))
                {
                    damageInfo.damage *= _current.enemiesDamageMod;
                }
            }
        }

        private void PlayerActorChanged(IActor newActor)
        {
            // Moves the HP subscription from the previous player actor to the new one.
            if (playerDamageController != null)
            {
                playerDamageController.HPChangedEvent -= OnPlayerHPChanged;
            }

            if (newActor == null)
            {
                playerDamageController = null;
                // Without a player actor, the band for 0 health is selected.
                _current = GetByHealth(0);
                return;
            }
            playerDamageController = Common.Iface.FindIface<Damage.IDamageController>(newActor);
            playerDamageController.HPChangedEvent += OnPlayerHPChanged;
            _current = GetByHealth(playerDamageController.health);
        }

        private void OnPlayerHPChanged(Damage.IDamageController damageController, Damage.DamageInfo damageInfo)
        {
            // Bands only move down while health falls. Healing above the threshold keeps the lower
            // band until the player actor changes.
            if (damageController.health >= _current.health)
            {
                return;
            }
            _current = GetByHealth(damageController.health);
        }

        private BotMatchDamageModificator GetByHealth(float health)
        {
            if (_limits.Length == 0)
            {
                // No bands gives a new default entry with threshold 0 and both factors 1.
                return new BotMatchDamageModificator();
            }
            // Bands are scanned from index 0, so they must run from high to low health. With
            // thresholds 0.5 and 0, health 0.7 picks band 0 and 0.3 picks band 1.
            for (int i = 0; i < _limits.Length; ++i)
            {
                if (health >= _limits[i].health)
                {
                    return _limits[i];
                }
            }
            // Health below every threshold falls back to the last band.
            return _limits[_limits.Length - 1];
        }
    }

}
