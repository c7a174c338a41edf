/*
 * Team deathmatch on top of TeamMatch. Spawn point sets are registered per team and flattened into
 * one numbered list, and spawn names are resolved against those numbers. Score updates arrive as a
 * two-entry array indexed by team. Once the local team is assigned, TDMModel maps them to allies
 * and enemies, and they are posted to the inbox as TDMScoreChangeMessage. The finish RPCs record
 * the reason and end the match as won, lost or drawn.
 */
using System.Collections.Generic;
using Game.Actor;
using Game.Common;
using Game.Damage;
using Game.Logger;
using Game.Mail;
using Game.Team;
using UnityEngine;

namespace Game.Match
{
    public class TDMMatch : TeamMatch
    {
        private TDMModel _tdmModel;
        [SerializeField]
        private MatchLogger _matchLoggerPrefab;
        /// <summary>
        /// Spawn point sets keyed by team id, filled by SetSpawnPoints; this stays null until the
        /// first call.
        /// </summary>
        private Dictionary<int, SpawnPointSet[]> _spawnPointSetByTeamId;
        private SpawnPointSet[] _spawnPointSets;
        public override MatchType matchType
        {
            get
            {
                return MatchType.TDM;
            }
        }

        public override bool NeedLaunchAutospawn {
            get {
                return false;
            }
        }

        public KOHGame.FinishReason FinishReason { get; private set; }

        public SpawnPointSet[] SpawnPointSetsForTeam(int team)
        {
            if (_spawnPointSetByTeamId == null || !_spawnPointSetByTeamId.ContainsKey(team))
            {
                return null;
            }

            return _spawnPointSetByTeamId[team];
        }

        public void SetSpawnPoints(SpawnPointSet[] points, int teamId)
        {
            // Registering any team resets usedSpawnPointInfo and rebuilds the flat list, so the
            // index of every set can change.
            usedSpawnPointInfo = 0;

            if (_spawnPointSetByTeamId == null)
            {
                _spawnPointSetByTeamId = new Dictionary<int, SpawnPointSet[]>();
            }

            if (!_spawnPointSetByTeamId.ContainsKey(teamId))
            {
                _spawnPointSetByTeamId.Add(teamId, points);
            }
            else
            {
                _spawnPointSetByTeamId[teamId] = points;
            }

            spawnPointSets = GetAllSpawnPoints();
        }

        public override bool RequestSpawnPlayerActor(IActor actor, string pointName, byte[] pointsByDistance = null)
        {
            if (pointName == "base")
            {
                // "base" becomes the number of the local team's first set, because SetupTransform
                // accepts only numeric names. If that team has no sets, the name is passed on
                // unchanged.
                var spawnPointSets = SpawnPointSetsForTeam(instance.team.index);
                if(spawnPointSets != null)
                {
                    var index = spawnPointSets[0].SpawnPointSetIndex;
                    pointName = index.ToString();
                }
            }

            return base.RequestSpawnPlayerActor(actor, pointName, pointsByDistance);
        }

        public override void SetupTransform(IActor actor, string spawnPointName, int presetIndex, int spawnPointIndex)
        {
            int index;

            // A name that does not parse as an integer leaves the actor where it is.
            if (!int.TryParse(spawnPointName, out index))
            {
                return;
            }

            var spawnPoint = GetSpawnPoint(index, spawnPointIndex);

            SetupTransform(actor, spawnPoint);
        }

        protected override void Awake()
        {
            base.Awake();
            _tdmModel = new TDMModel();
            MatchLogger.Clear();
            TeamAssignedEvent += OnTeamAssigned;
        }

        protected override void OnDestroy()
        {
            TeamAssignedEvent -= OnTeamAssigned;
            base.OnDestroy();
        }

        private void OnTeamAssigned(Team.Team assignedTeam)
        {
            // Two teams with indices 0 and 1 are assumed, so an assigned team 1 makes allies 1 and
            // enemies 0.
            _tdmModel.SetTeamsIndexes(assignedTeam.index, 1 - assignedTeam.index);
        }

        private SpawnPointSet[] GetAllSpawnPoints()
        {
            var spawnPointSets = new List<SpawnPointSet>();
            var spawnPointsIndex = 0;
            // Numbering runs on across teams in the dictionary's key order. If team 0 with two
            // sets comes before team 1 with three, the sets get 0 and 1, then 2, 3 and 4.
            foreach (var teamId in _spawnPointSetByTeamId.Keys)
            {
                foreach (var pointSet in _spawnPointSetByTeamId[teamId])
                {
                    pointSet.SpawnPointSetIndex = spawnPointsIndex++;
                    spawnPointSets.Add(pointSet);
                }
            }
            return spawnPointSets.ToArray();
        }

        protected override void MatchConnected()
        {
            base.MatchConnected();

            if (_matchLoggerPrefab == null)
            {
                return;
            }

            Instantiate(_matchLoggerPrefab);
            // Clearing the prefab reference stops later MatchConnected calls from creating a
            // second logger.
            _matchLoggerPrefab = null;
        }

        [RPC]
        private void TdmScoresChanged(int[] score)
        {
            // Score arrays of any other length are ignored.
            if (score.Length != 2)
            {
                return;
            }

            _tdmModel.SetData(score);

            // The message holds the model's own Score object, which later SetData calls overwrite.
            MailMessenger.AddMessageToInbox(new TDMScoreChangeMessage(_tdmModel.Score));
        }

        [RPC]
        [System.Obsolete]
        private void BattleFinished(byte reasonCode, int winnerTeamIndex)
        {
            FinishReason = (KOHGame.FinishReason)reasonCode;

            // A winner index of -1 means a draw; any other index is compared with the allied team
            // index.
            if (winnerTeamIndex == -1)
            {
                MatchFinished(MatchState.Draw);
                return;
            }

            var winnerTeam = (winnerTeamIndex == _tdmModel.AllyTeamIndex) ? MatchState.Won : MatchState.Lost;
            MatchFinished(winnerTeam);
        }

        [RPC]
        protected override void BattleFinishedV2(byte finishReason, byte finishResult, int place)
        {
            FinishReason = (KOHGame.FinishReason)finishReason;
            // GetMatchFinishResult turns the finish result byte into a MatchState.
            var state = GetMatchFinishResult((BattleMechs.Client.Game.FinishResult)finishResult);

            MatchFinished(state);
        }

        [RPC]
        protected override void SpawnPointResponseV2(string spawnType, int pointIndex)
        {
            SpawnPlayerActor(spawnType, pointIndex);
        }
    }
}
