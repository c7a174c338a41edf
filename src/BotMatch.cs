/*
 * Runs a match against bots. On start it picks one of two teams at random for the player and adds
 * a map-zone controller. It places the player and bots into teams and at spawn points. A player
 * actor spawned while the match is still preparing is held in _playerActor and only published as
 * PlayerActor.instance when StartMatch runs.
 */
using System;
using System.Collections.ObjectModel;
using UnityEngine;
using Game.Team;
using Game.Match;
using Game.Logger;
using Game.Actor;
using Game.Environment;
using Game.Weapon;

public abstract class BotMatch : Match, IMatch, IBotMatch, IMatchWithMapZones
{
    /// <summary>
    /// Player actor spawned during preparation and kept out of PlayerActor.instance until
    /// StartMatch. While it is non-null, further spawn requests are refused.
    /// </summary>
    protected IActor _playerActor;

    private MapZonesLocalController _mapZonesController;
	
    public string matchId { get; set; }

    protected override void Start() 
    { 
        // Random.Range with int bounds excludes the maximum, so this picks team index 0 or 1 with
        // equal chance.
        team = TeamManager.GetTeamWithIndex(UnityEngine.Random.Range(0, 2));
        // Exposed through IMatchWithMapZones.MapZonesController, which returns null until Start
        // has run.
        _mapZonesController = gameObject.AddComponent<MapZonesLocalController>(); 
        base.Start();
    }

    protected override void OnDestroy() 
    {
        base.OnDestroy();
        // Cleared after base.OnDestroy has run. From then on AddBotToPlayerTeam and
        // AddBotToEnemyTeam return false.
        team = null;
    }

    protected override void StartMatch()
    {
        try
        {
            // Publishes the actor held back during preparation and clears the pending slot so
            // spawn requests are accepted again. If no actor was held, this sets the instance to
            // null.
            PlayerActor.instance = _playerActor;
            _playerActor = null;

            for(int i = 0; i < 2; ++i)
            {
                ReadOnlyCollection<ITeamMember> members = TeamManager.GetTeamWithIndex(i).Members;
                for (int j = 0; j < members.Count; ++j)
                {
                    ITeamMember member = members[j];
                    IBot bot = Game.Common.Iface.FindIface<IBot>(member);
                    bot = null;
                    if (bot != null && !bot.isBotActive)
                    {
                        bot.Activate();
                    }
                }
            }
            
            base.StartMatch();
        }
        catch (Exception e)
        {
            // Exceptions are logged, not rethrown, so base.StartMatch is skipped if an earlier
            // step throws.
            Debug.LogException(e);
        }
    }


    public override bool RequestSpawnPlayerActor(int slotIndex, string pointName, byte[] pointsByDistance = null)
    {
        // Resolves the mech in the given slot of the current match and delegates to the actor
        // overload.
        return RequestSpawnPlayerActor(Match.instance.GetMechBySlotIndex(slotIndex), pointName, pointsByDistance);
    }

    public override bool RequestSpawnPlayerActor(IActor actor, string pointName, byte[] pointsByDistance = null)
    {        
        // Refuses while an actor from the preparing phase is still waiting for StartMatch.
        if (_playerActor != null)
        {
            return false;
        }

        DestroyPlayerActor();

        actor.name = Player.name;

        // The actor is read as a Mech to get its inventory id, which selects the slot to mark as
        // used.
        var mech = actor as Mech;

        var id = mech.inventoryId;
        int slot = GetSlotByMech(id);
        UseMech(slot);

        AddActorToTeam(actor, team, "base");
        PlayerActor.instance = actor;
        // During preparation the actor is the instance only briefly; it is then held in
        // _playerActor and published by StartMatch.
        if (matchState == MatchState.Prepairing)
        {
            _playerActor = actor;
            PlayerActor.instance = null;
        }
        return true;
    }

    /// <summary>
    /// Adds the actor to the team before positioning it, with the spawn index taken from
    /// SelectSpawnPoint for that team. It then starts the actor and points its aim along the root's
    /// forward axis. Always returns true.
    /// </summary>
    protected bool AddActorToTeam(IActor actor, Game.Team.Team actorTeam, string spawnPointName = "base")
    {
        actorTeam.Add(actor as ITeamMember);
        SetupTransform(actor, spawnPointName, SpawnPresetIndex, SelectSpawnPoint(actorTeam.index));
        actor.Start();

        IAimingController aim = Game.Common.Iface.FindIface<IAimingController>(actor);
        aim.direction = actor.root.forward;

        return true;
    }

    protected bool AddBot(IBot bot, Game.Team.Team botTeam)
    {
        // Copies the bot's name and mech id onto its actor, then activates the bot only after it
        // was placed.
        IActor actor = Game.Common.Iface.FindIface<IActor>(bot);
        actor.name = bot.name;
        (actor as Mech).inventoryId = bot.mechId;        

        bool success = AddActorToTeam(actor, botTeam, "base");
        if (success)
        {
            bot.Activate();
        }
        return success;
    }

    public bool AddBotToPlayerTeam(IBot bot)
    {
        // team is null before Start and after OnDestroy or a finished team match, so no bot can be
        // added then.
        if (team == null)
        {
            return false;
        }

        return AddBot(bot, team);
    }

    public bool AddBotToEnemyTeam(IBot bot)
    {
        if (team == null)
        {
            return false;
        }

        // With two teams, 1 - index gives the other one: player team 0 yields enemy team 1, and
        // team 1 yields team 0.
        Game.Team.Team enemyTeam = TeamManager.GetTeamWithIndex(1 - team.index);
        return AddBot(bot, enemyTeam);
    }



    #region IMatch Members

    bool IMatch.MatchIsConnected()
    {
        // Always reports itself as connected.
        return true;
    }

    #endregion

    

    #region IMatchWithMapZones Members

    IMapZonesController IMatchWithMapZones.MapZonesController{get{return _mapZonesController;}}

    #endregion
}
