/*
 * Orders the spawn points of the selected set so that the point farthest from its nearest enemy
 * comes first. SetSpawnPointSet sizes two buffers to the set's point count and has to run before
 * GetPreferedSpawnPoints, which fills and returns the same buffers on every call.
 */
using System;
using System.Collections.ObjectModel;
using Game.Actor;
using Game.Team;
using UnityEngine;

namespace Game.Match.FreeForAll
{
  public class FreeForAllRespawnComponent
  {
    private struct IndexAndDistance
    {
      public byte Index;
      public float DistanceSqr;
    }

    private IndexAndDistance[] _distances;
    private byte[] _resultOrder;

    public void SetSpawnPointSet(SpawnPointSet[] spawnPointSets, int selectedSetIndex)
    {
      if (ReferenceEquals(spawnPointSets, null) || spawnPointSets.Length < selectedSetIndex)
      {
        return;
      }

      SpawnPointSet spawnPointSet = spawnPointSets[selectedSetIndex];
      _distances = new IndexAndDistance[spawnPointSet.spawnPoints.Length];
      _resultOrder = new byte[spawnPointSet.spawnPoints.Length];
    }

    public byte[] GetPreferedSpawnPoints(FreeForAllMatch match)
    {
      SpawnPointSet spawnPointSet = match.spawnPointSets[match.SpawnPresetIndex];
      Team.Team enemyTeam = match.team.next;
      ReadOnlyCollection<ITeamMember> teamMembers = enemyTeam.Members;

      // For each point, keeps the squared distance to the closest member of the team after the
      // match's team; with no enemies, every point keeps float.MaxValue.
      for (byte spawnPointIndex = 0; spawnPointIndex < spawnPointSet.spawnPoints.Length; spawnPointIndex++)
      {
        Transform spawnPoint = spawnPointSet.spawnPoints[spawnPointIndex];
        var spawnPosition = spawnPoint.position;
        var minDistance = float.MaxValue;

        for (int memberIndex = 0; memberIndex < teamMembers.Count; memberIndex++)
        {
          IActor enemy = teamMembers[memberIndex] as IActor;
          float distance = (spawnPosition - enemy.position).sqrMagnitude;
          minDistance = distance < minDistance ? distance : minDistance;
        }

        _distances[spawnPointIndex].Index = spawnPointIndex;
        _distances[spawnPointIndex].DistanceSqr = minDistance;
      }

      // Sorts descending by distance and treats nearly equal distances as ties; Array.Sort is
      // unstable, so tied points may come out in any order.
      Array.Sort(_distances, (record1, record2) =>
          Mathf.Approximately(record1.DistanceSqr, record2.DistanceSqr) ? 0 :
            record1.DistanceSqr < record2.DistanceSqr ? 1 : -1);

      for (var i = 0; i < _resultOrder.Length; i++)
      {
        _resultOrder[i] = _distances[i].Index;
      }

      return _resultOrder;
    }
  }
}
