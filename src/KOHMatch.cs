/*
 * Runs a king-of-the-hill team match over Photon, wrapping a KOHGame set to server-controlled
 * zones. Zones handed in through captureZones get enter and exit hooks, and the local player's
 * passages are sent to other clients by RPC. Server RPCs push packed zone states and scores,
 * capture notices and finish results into the game and the mail inbox. Lifecycle overrides reset
 * scores on start, record finish reasons and tear the zones down when the match ends.
 */
using System;
using System.Collections.Generic;

using BattleMechs.Client.Game;

using Game.Actor;
using Game.Common;
using Game.Core;
using Game.Damage;
using Game.Logger;
using Game.Mail;
using Game.Match;
using Game.Network;
using Game.Team;
using ExitGames.Client.Photon;

using UnityEngine;

public class KOHMatch : TeamMatch, IKOHMatch, ICaptureZonesDependent
{
	/// <summary>
	/// Set when the match starts or is rejoined mid-match, so that the next state sync raises
	/// onForceUpdate exactly once.
	/// </summary>
	bool _forceUpdate;

    public event Action onForceUpdate;
    public int winScore = 100;
	public int perPointRatio = 1;   // Number of points per second for 1 zones
	private KOHGame _kohGame = new KOHGame();

    [SerializeField]
    private MatchLogger _matchLoggerPrefab;

    public override MatchType matchType
    {
        get { return MatchType.KOH; }
    }
    public KOHGame kohGame
    {
        get
        {
            return _kohGame;
        }
    }

    public int winScoreValue
    {
        get { return winScore; }
    }

    public CaptureZone[] captureZones
    {
        get
        {
            return kohGame.captureZones;
        }

        // Unhooks the old zones before replacing them, so no zone reports to this match twice;
        // assigning null only unhooks.
        set
        {
            if (kohGame.captureZones != null)
            {
                foreach (var zone in kohGame.captureZones)
                {
                    zone.onActorEnter -= OnActorEnterZone;
                    zone.onActorExit -= OnActorExitZone;
                }
            }

            kohGame.captureZones = value;
            if (kohGame.captureZones != null)
            {
                foreach (var zone in kohGame.captureZones)
                {
                    zone.onActorEnter += OnActorEnterZone;
                    zone.onActorExit += OnActorExitZone;
                }
            }
        }
    }

    protected override void Awake()
    {
        MatchLogger.Clear();
        base.Awake();

        TeamAssignedEvent += OnTeamAssigned;

        // Copied once in Awake, so changing winScore or perPointRatio afterwards does not reach
        // kohGame.
        kohGame.winScore = winScore;
        kohGame.perPointRatio = perPointRatio;
        // Set before any zones are assigned, so kohGame builds remote controllers.
        kohGame.Strategy = KOHGame.WorkStrategy.ServerControlsZones;
    }

    protected override void OnDestroy()
    {
        TeamAssignedEvent -= OnTeamAssigned;
        // Assigning null removes the event handlers from the zones.
        captureZones = null;

        base.OnDestroy();
    }

    void OnActorEnterZone(CaptureZone zone, IActor actor)
    {
        // Only the local player's own actor is reported; other actors are left to their own
        // clients.
        if (actor != PlayerActor.instance)
            return;

        // Reads the controller linked to the zone, so every zone must have a controller before
        // actors can enter it.
        PhotonView.RPC("RemoteZonePassage", PhotonTargets.Others, zone.controller.Id, true);
    }

    void OnActorExitZone(CaptureZone zone, IActor actor)
    {
        if (actor != PlayerActor.instance)
            return;

        PhotonView.RPC("RemoteZonePassage", PhotonTargets.Others, zone.controller.Id, false);
    }

    void OnTeamAssigned(Team assignedTeam)
    {
        kohGame.team = assignedTeam;
    }

    protected override void MatchConnected()
    {
        // Connecting into a match already in progress forces a full update on the next sync.
        if (matchState == MatchState.InProgress)
        {
            _forceUpdate = true;
        }

        base.MatchConnected();

        if (_matchLoggerPrefab != null)
        {
            Instantiate(_matchLoggerPrefab);
            // Cleared after the first instantiation, so a reconnect does not create a second
            // logger.
            _matchLoggerPrefab = null;
        }
    }

    protected override void MatchStarted()
    {
        kohGame.ResetScores();
        base.MatchStarted();
        _forceUpdate = true;
    }

    protected override void ConnectionFinished(NetworkManager.Result result, OperationResponse operationResponse)
    {
        if (result == NetworkManager.Result.Busy)
        {
            // Busy and Banned results are recorded before the base handling; any other result
            // leaves the reason unchanged.
            kohGame.finishReason = KOHGame.FinishReason.Busy;
        }
        else if (result == NetworkManager.Result.Banned)
        {
            kohGame.finishReason = KOHGame.FinishReason.Banned;
        }

        base.ConnectionFinished(result, operationResponse);
    }

    protected override void MatchFinished(MatchState finishState)
    {
        if (finishState == MatchState.Victory || finishState == MatchState.Defeat || finishState == MatchState.Draw)
        {
            // A Victory, Defeat or Draw with no reason recorded yet counts as a finish by kills.
            if (kohGame.finishReason == KOHGame.FinishReason.None)
            {
                kohGame.finishReason = KOHGame.FinishReason.Kills;
            }
        }

        base.MatchFinished(finishState);
        StopAllCoroutines();
        // Runs after the base handling and the coroutine stop, releasing every zone controller.
        kohGame.MatchFinalize();
    }

    protected override void TeamMemberRemoved(ITeamMember member, int index, Team team, DamageInfo damageInfo)
    {
        // The member leaves zone tracking before the base class processes the removal.
        kohGame.RemoveActor(member, team);
        base.TeamMemberRemoved(member, index, team, damageInfo);
    }

    public override void SetupTransform(IActor actor, string spawnPointName, int presetIndex, int spawnPointIndex)
    {
        var tr = GetSpawnPoint(spawnPointName, presetIndex, spawnPointIndex);
        if (tr != null)
        {
            // Copies the spawn point's world position and rotation onto the actor root's local
            // values.
            actor.root.localPosition = tr.position;
            actor.root.localRotation = tr.rotation;
        }

        var physical = actor as IPhysical;
        if (physical != null)
        {
            var rigidbody = physical.rigidbody;
            // Physical actors get gravity switched on and rotation frozen on all axes.
            rigidbody.useGravity = true;
            rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        }
    }

    public Transform GetSpawnPoint(string spawnPointName, int presetIndex, int spawnPointIndex)
    {
        // The name "base" defers to the index-only overload. Any other name must be a zone index
        // written as text, so "2" picks captureZones[2]; non-numeric text makes Int32.Parse throw
        // FormatException.
        if (spawnPointName.Equals("base"))
        {
            return GetSpawnPoint(presetIndex, spawnPointIndex);
        }

        var zoneIndex = Int32.Parse(spawnPointName);
        return captureZones[zoneIndex].GetSpawnPoint(presetIndex, spawnPointIndex);
    }

    [RPC]
    void SyncStateRPC(long packedZones, long packedScores)
    {
        // Zone states are applied before scores, and the force-update event fires only after both.
        kohGame.ApplyPackedZoneStates(packedZones);
        kohGame.SetPackedScores(packedScores);

		if (_forceUpdate)
		{
			_forceUpdate = false;
			if (onForceUpdate != null)
			{
				onForceUpdate();
			}
		}
    }

    [RPC]
    [Obsolete]
    void BattleFinished(byte reasonCode, int winnerTeamIndex)
    {
        // The reason byte maps directly onto FinishReason values. A winner index of -1 means a
        // draw; otherwise the result depends on whether the index matches this client's team.
        kohGame.finishReason = (KOHGame.FinishReason) reasonCode;
        if (winnerTeamIndex == -1)
        {
            MatchFinished(MatchState.Draw);
        }
        else
        {
            MatchState state = (winnerTeamIndex == kohGame.team.index) ? MatchState.Victory : MatchState.Defeat;
            MatchFinished(state);
        }
    }

    [RPC]
    protected override void BattleFinishedV2(byte finishReason, byte finishResult, int place)
    {
        kohGame.finishReason = (KOHGame.FinishReason) finishReason;
        MatchState state = GetMatchFinishResult((FinishResult) finishResult);
        MatchFinished(state);
    }


    [RPC]
    void ZoneCaptured(int zoneIndex, int teamIndex, object[] invaders)
    {
        // Each invader entry is turned into a string with ToString before going into the mail
        // message.
        var captors = new List<string>();
        foreach (object s in invaders)
        {
            captors.Add(s.ToString());
        }
        ZoneCaptured mail = new ZoneCaptured(zoneIndex, teamIndex, captors);
        MailMessenger.AddMessageToInbox(mail);
    }

    [RPC]
    void ZoneStolen(int zoneIndex, object[] invaders)
    {
        foreach (object o in invaders)
        {
        }
    }

    public override bool RequestSpawnPlayerActor(IActor actor, string pointName, byte[] pointsByDistance = null)
    {
        // Refuses while disconnected, before a team is assigned, or when a player actor already
        // exists; pointsByDistance is not forwarded.
        if (!isConnected || team == null || _playerActor != null)
        {
            return false;
        }

        SendSpawnActorRequest(actor, pointName, null);
        return true;
    }

    [RPC]
    protected override void SpawnPointResponseV2(string spawnPointName, int pointIndex)
    {
        // A point index of -1 means the server could not place the actor, and the failure is
        // handed to the spawn service.
        if (pointIndex == -1)
        {
            MatchContext.SpawnService.OnServerSpawnError();
            return;
        }
        SpawnPlayerActor(spawnPointName, pointIndex);
    }
}
