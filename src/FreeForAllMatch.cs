/*
 * Runs a free-for-all match on top of TeamMatch: the local player sits on team 0 and every remote
 * actor goes on the next team, so everyone else counts as an enemy. On connect it reads room
 * properties into a FreeForAllModel and raises CustomParamsUpdated. Score RPCs update that model
 * and post a FreeForAllScoreChangeMessage, and team membership events reapply cached frag status
 * to newly added actors. Spawn requests are reordered by FreeForAllRespawnComponent, which needs
 * SetSpawnPointSet from MatchConnected before its first use.
 */
using System;
using BattleMechs.Client.Game;
using ExitGames.Client.Photon;
using Game.ActorNetwork;
using Game.Common;
using Game.Logger;
using Game.Mail;
using Game.StatusEffects;
using Game.Team;
using Game.Match;
using Game.Match.FreeForAll;
using Game.Match.Models;
using static KOHGame;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using Scripts.Utils;

public class FreeForAllMatch : TeamMatch
{
  [SerializeField]
  private MatchLogger _matchLoggerPrefab;

  public FreeForAllModel FreeForAllModel { get; private set; }

  public event Action CustomParamsUpdated;

  private const string EnemyLabelPattern = "Enemy {0}";

  public override MatchType matchType
  {
    get
    {
      return MatchType.FreeForAll;
    }
  }

  private int _maxTeamSize;
  private readonly FreeForAllRespawnComponent _respawnComponent = new FreeForAllRespawnComponent();

  public override int MaxTeamSize
  {
    get
    {
      return _maxTeamSize;
    }
    set
    {
      _maxTeamSize = value;
    }
  }

  /// <summary>
  /// Ignores the incoming point order and sends the points sorted from farthest to nearest enemy
  /// instead; reports whether the request was sent.
  /// </summary>
  public override bool RequestSpawnPlayerActor(int slotIndex, string pointName, byte[] pointsByDistance = null)
  {
    // The returned array is the component's reused buffer, refilled on each call, so it is only
    // valid until the next spawn request.
    byte[] spawnPoints = _respawnComponent.GetPreferedSpawnPoints(this);
    return RequestSpawnPlayerActor(Match.instance.GetMechBySlotIndex(slotIndex), pointName, spawnPoints);
  }

  protected override void Awake()
  {
    base.Awake();
    FreeForAllModel = new FreeForAllModel();
  }

  protected override void Start()
  {
    // Team is fixed before base.Start runs; RemoteInstantiate later derives the enemy team from
    // it.
    team = TeamManager.GetTeamWithIndex(0);

    base.Start();

    // Posts the model's current score and place so listeners get an initial value.
    MailMessenger.AddMessageToInbox(new FreeForAllScoreChangeMessage(FreeForAllModel.MyScore, FreeForAllModel.MyPlace));
  }

  protected override void MatchConnected()
  {
    base.MatchConnected();
    FreeForAllModel.MyId = PhotonNetwork.player.ID;
    _respawnComponent.SetSpawnPointSet(spawnPointSets, SpawnPresetIndex);

    Hashtable roomProperties = PhotonNetwork.room.customProperties;

    if (roomProperties.ContainsKey("EnemyNamingMode"))
    {
      FreeForAllModel.NamingMode = (string)roomProperties["EnemyNamingMode"];
    }

    if (roomProperties.ContainsKey("MaxPlayersInBattle"))
    {
      // A value of 8 gives MaxTeamSize 8, PlyersCount 8 and MyPlace 8, so the local player starts
      // in last place until FreeForAllSyncState reports scores.
      MaxTeamSize = (int)roomProperties["MaxPlayersInBattle"];
      FreeForAllModel.PlyersCount = MaxTeamSize;
      FreeForAllModel.MyPlace = MaxTeamSize;
    }

    CustomParamsUpdated.SafeInvoke();

    if (_matchLoggerPrefab == null)
      return;

    Instantiate(_matchLoggerPrefab);
    _matchLoggerPrefab = null;
  }

  protected override void StartTeamManagement(Team managedTeam)
  {
    base.StartTeamManagement(managedTeam);
    // Lets TeamMemberAdded apply cached frag and place status to actors that join after scores
    // arrived; StopTeamManagement removes the same handler.
    managedTeam.memberAddedEvent += TeamMemberAdded;
  }

  protected override void StopTeamManagement(Team managedTeam)
  {
    base.StopTeamManagement(managedTeam);
    managedTeam.memberAddedEvent -= TeamMemberAdded;
  }

  protected override string GetMechActorName(PhotonPlayer owner)
  {
    return FreeForAllModel.NicknameIsEnabled ?
      owner.name :
      string.Format(EnemyLabelPattern, owner.ID);
  }

  private void TeamMemberAdded(ITeamMember teamMember, Team iteam)
  {
    ActorNetwork actorNetwork = Iface.FindIface<ActorNetwork>(teamMember);
    // UpdateStatus reads photonView.ownerId, so members without a network component or view are
    // skipped.
    if (actorNetwork == null
      || actorNetwork.photonView == null)
    {
      return;
    }
    FreeForAllModel.UpdateStatus(actorNetwork);
  }

  [RPC]
  protected override void RemoteInstantiate(string actorId,
      int viewID,
      int teamIndex,
      Vector3 position,
      Quaternion rotation,
      byte[] instantiateData,
      byte[] instantiateData2,
      string pointName)
  {
    // The sent teamIndex is ignored; every remote actor goes to the team after the local one.
    int teamIndexUnavail = (team.next).index;
    Team userTeam = TeamManager.GetTeamWithIndex(teamIndexUnavail);
    InstantiateRemoteActor(actorId, viewID, userTeam, position, rotation, instantiateData, instantiateData2);
  }

  [RPC]
  protected override void SpawnPointResponseV2(string spawnType, int pointIndex)
  {
    SpawnPlayerActor(spawnType, pointIndex);
  }

  [RPC]
  private void FreeForAllSyncState(int[] scores)
  {
    // The model recomputes MyScore and MyPlace from the array before the message is built.
    FreeForAllModel.UpdateScore(scores);
    MailMessenger.AddMessageToInbox(new FreeForAllScoreChangeMessage(FreeForAllModel.MyScore,
        FreeForAllModel.MyPlace));
  }

  [RPC, Obsolete]
  private void BattleFinished(byte reasonCode, int winnerTeamIndex)
  {
    FreeForAllModel.FinishReason = (FinishReason)reasonCode;

    // Index -1 means a draw; any other index is compared with the local team.
    if (winnerTeamIndex == -1)
    {
      MatchFinished(MatchState.Draw);
      return;
    }

    MatchState finishState = winnerTeamIndex == team.index ? MatchState.Winner : MatchState.Loser;
    MatchFinished(finishState);
  }

  [RPC]
  protected override void BattleFinishedV2(byte finishReason, byte finishResult, int place)
  {
    FreeForAllModel.FinishReason = (FinishReason)finishReason;
    FreeForAllModel.FinishResult = (FinishResult)finishResult;
    // Place comes straight from the server here, overriding the one derived from the last score
    // sync.
    FreeForAllModel.MyPlace = place;

    MatchState matchState = GetMatchFinishResult(FreeForAllModel.FinishResult);
    MatchFinished(matchState);
  }
}
