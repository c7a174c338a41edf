/*
 * Runs a king-of-the-hill match on top of TeamMatch and keeps zone and score state in a
 * KingOfTheHillModel. The model's Team comes from TeamAssignedEvent and must be set before
 * captureZones is assigned, since the model builds its controllers from the team index. The local
 * player's zone entries and exits are sent to other clients by RPC. KothSyncStateRpc applies
 * packed zone states and scores, and the finish RPCs map server results to a MatchState.
 */
using System;
using System.Collections.Generic;
using Game.Actor;
using Game.Common;
using Game.Logger;
using Game.Mail;
using Game.Match.Models;
using Game.Network;
using Game.StatusEffects;
using Game.Team;
using UnityEngine;
using static KOHGame;
using BattleMechs.Client.Game;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Game.Match
{
  public class KingOfTheHillMatch : TeamMatch, ICaptureZonesDependent
  {
    public int KingOfTheHillTargetScores;

    [SerializeField]
    private MatchLogger _matchLoggerPrefab;

    public override MatchType matchType
    {
      get { return MatchType.KingOfTheHill; }
    }

    private const string TargetScoresKey = "KothTargetScores";

    public KingOfTheHillModel KingOfTheHillModel { get; private set; }

    public Transform GetSpawnPoint(string pointName, int presetIndex, int pointIndex)
    {
      return null;
    }

    public CaptureZone[] captureZones
    {
      get
      {
        return KingOfTheHillModel.CaptureZones;
      }
      set
      {
        // Handlers are removed from the old zones before the new ones are subscribed, so a zone
        // present in both arrays ends up subscribed once and dropped zones stop reporting here.
        if (KingOfTheHillModel.CaptureZones != null)
        {
          foreach (var captureZone in KingOfTheHillModel.CaptureZones)
          {
            captureZone.onActorEnter -= OnActorEnterZone;
            captureZone.onActorExit -= OnActorExitZone;
          }
        }

        KingOfTheHillModel.CaptureZones = value;

        if (KingOfTheHillModel.CaptureZones != null)
        {
          foreach (var captureZone in KingOfTheHillModel.CaptureZones)
          {
            captureZone.onActorEnter += OnActorEnterZone;
            captureZone.onActorExit += OnActorExitZone;
          }
        }
      }
    }

    protected override void Awake()
    {
      base.Awake();
      KingOfTheHillModel = new KingOfTheHillModel();
      // The model is created first because OnTeamAssigned writes to it.
      TeamAssignedEvent += OnTeamAssigned;
    }

    protected override void OnDestroy()
    {
      TeamAssignedEvent -= OnTeamAssigned;
      base.OnDestroy();
    }

    protected override void MatchConnected()
    {
      base.MatchConnected();

      Hashtable roomProperties = PhotonNetwork.room.customProperties;
      if (roomProperties.ContainsKey(TargetScoresKey))
      {
        // Without the key, the target keeps its serialized value.
        KingOfTheHillTargetScores = (int)roomProperties[TargetScoresKey];
      }
      MailMessenger.AddMessageToInbox(new KingOfTheHillMatchConnectedMessage());

      if (_matchLoggerPrefab == null)
        return;

      Instantiate(_matchLoggerPrefab);
      // Cleared so the logger is spawned once even if MatchConnected runs again.
      _matchLoggerPrefab = null;
    }

    protected override void ConnectionFinished(NetworkManager.Result result, OperationResponse operationResponse)
    {
      // Only Busy and Banned set a reason, and they do so before base handling runs; other results
      // leave FinishReason unchanged.
      if (result == NetworkManager.Result.Busy)
        KingOfTheHillModel.FinishReason = FinishReason.Busy;
      else if (result == NetworkManager.Result.Banned)
        KingOfTheHillModel.FinishReason = FinishReason.Banned;

      base.ConnectionFinished(result, operationResponse);
    }

    protected override void MatchFinished(MatchState finishState)
    {
      // Stops every coroutine on this component before the base finish logic runs.
      this.StopAllCoroutines();
      base.MatchFinished(finishState);
    }

    private void OnActorEnterZone(CaptureZone zone, IActor actor)
    {
      // Disabled and Next zones are ignored, as are actors other than the local player, so each
      // client reports only its own player's passage.
      if (zone.state == CaptureZone.State.Disabled || zone.state == CaptureZone.State.Next)
        return;

      if (actor != PlayerActor.instance)
        return;

      // True marks an entry; OnActorExitZone sends the same RPC with false.
      this.PhotonView.RPC("RemoteZonePassage", PhotonTargets.Others, zone.controller.Id, true);
      Debug.LogFormat("[Match] OnActorEnterZone actor={0}, zone={1}", actor, zone.controller.Id);
    }

    private void OnActorExitZone(CaptureZone zone, IActor actor)
    {
      if (zone.state == CaptureZone.State.Disabled || zone.state == CaptureZone.State.Next)
        return;

      if (actor != PlayerActor.instance)
        return;

      this.PhotonView.RPC("RemoteZonePassage", PhotonTargets.Others, zone.controller.Id, false);
      Debug.LogFormat("[Match] OnActorExitZone actor={0}, zone={1}", actor, zone.controller.Id);
    }

    private void OnTeamAssigned(Team.Team assignedTeam)
    {
      KingOfTheHillModel.Team = assignedTeam;
    }

    [RPC]
    private void KothSyncStateRpc(int[] packedZones, long packedScores)
    {
      KingOfTheHillModel.ApplyPackedZoneStates(packedZones);
      KingOfTheHillModel.SetPackedScores(packedScores);
    }

    [RPC, Obsolete]
    private void BattleFinished(byte reasonCode, int winnerTeamIndex)
    {
      KingOfTheHillModel.FinishReason = (FinishReason)reasonCode;

      if (winnerTeamIndex == -1)
      {
        MatchFinished(MatchState.Draw);
        return;
      }

      // Winner index -1 means a draw; otherwise the result depends on the model's Team, so that
      // team must already be assigned.
      MatchState finishState = winnerTeamIndex == KingOfTheHillModel.Team.index ? MatchState.Winner : MatchState.Loser;
      MatchFinished(finishState);
    }

    [RPC]
    protected override void BattleFinishedV2(byte finishReason, byte finishResult, int place)
    {
      KingOfTheHillModel.FinishReason = (FinishReason)finishReason;

      // The place argument isn't used in this mode.
      MatchState matchState = GetMatchFinishResult((FinishResult)finishResult);
      MatchFinished(matchState);
    }

    [RPC]
    private void ZoneCaptured(int zoneIndex, int teamIndex, object[] invaders)
    {
      // Invader entries are turned into strings for the ZoneCaptured message.
      List<string> inv = new List<string>();
      foreach (var item in invaders)
      {
        inv.Add(item.ToString());
      }

      MailMessenger.AddMessageToInbox(new ZoneCaptured(zoneIndex, teamIndex, inv));
    }

    [RPC]
    private void ZoneStolen(int zoneIndex, object[] invaders)
    {
      // A stolen zone is only logged; nothing is posted or changed.
      Debug.LogFormat("[KingIfTheHillMatch] Zone {0} Stolen", zoneIndex);
      foreach (var item in invaders)
      {
        Debug.LogFormat("[KingIfTheHillMatch] Invader {0}", item);
      }
    }
  }
}
