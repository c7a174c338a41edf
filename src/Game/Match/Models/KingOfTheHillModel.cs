/*
 * Decodes packed capture-zone states and team scores for a two-team king-of-the-hill match and
 * pushes them to one controller per zone.
 */
using System;
using System.Collections.Generic;
using static KOHGame;
using Scripts.Utils;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Game.Match.Models
{
  public class KingOfTheHillModel
  {
    public FinishReason FinishReason;

    public event Action<int, int> TeamScoreChangedEvent;

    public Team.Team Team;

    private KingOfTheHillCaptureZoneController[] _captureZones;
    private CaptureZone[] _captureZoneObjects;

    public CaptureZone[] CaptureZones
    {
      get
      {
        return _captureZoneObjects;
      }
      set
      {
        _captureZoneObjects = value;

        if (value == null)
          return;

        // Team must be set first, since each controller is built with Team.index and the zone's
        // position in the array.
        _captureZones = new KingOfTheHillCaptureZoneController[_captureZoneObjects.Length];

        for (int i = 0; i < _captureZoneObjects.Length; ++i)
        {
          CaptureZone zone = _captureZoneObjects[i];
          _captureZones[i] = new KingOfTheHillCaptureZoneController(Team.index, i, zone);
        }
      }
    }

    public KingOfTheHillCaptureZoneController[] CaptureZoneControllers
    {
      get
      {
        return _captureZones;
      }
    }

    private float[] _scores = new float[2];

    public int FriendsScore
    {
      get
      {
        return (int)_scores[Team.index];
      }
    }

    public int EnemiesScore
    {
      get
      {
        // With two score slots and Team.index 0 or 1, 1 - index selects the other team.
        return (int)_scores[1 - Team.index];
      }
    }

    public void SetPackedScores(long packedScores)
    {
      for (int i = 0; i < _scores.Length; ++i) {
        // Each team takes 16 bits: 0x00030064 gives team 0 a score of 100 and team 1 a score of 3,
        // and the event fires for both teams on every call.
        _scores[i] = (int)(packedScores >> (16 * i) & 0xFFFF);
        TeamScoreChangedEvent.SafeInvoke(i, (int)_scores[i]);
      }
    }

    List<int> _enabledIndex = new List<int>();
    public void ApplyPackedZoneStates(int[] packedStates)
    {
      if (_captureZones == null) {
        return;
      }

      _enabledIndex.Clear();
      for (int i = 0; i < packedStates.Length; ++i)
      {
        var packedState = packedStates[i];

        // Bits 0-3 hold the handle position over 15, bit 4 its side, bit 5 contested, bits 6-11
        // capture over 63, bit 12 enabled and bits 13-16 the zone index; 0x3FDF decodes to zone 1,
        // enabled, full capture, handle -1.
        int captureHandleSide = ((packedState & 0x10) != 0) ? -1 : 1;
        bool isContested = ((packedState & 0x20) != 0);
        float handlePos = ((packedState & 0xF) / 15.0f);
        float capture = ((packedState & 0xFC0) >> 6) / 63.0f;
        bool captureZoneEnable = ((packedState & 0x1000) != 0);
        int index = (packedState & 0x1E000) >> 13;

        _captureZones[index].SetState(handlePos * captureHandleSide, isContested, captureZoneEnable, capture);
        _enabledIndex.Add(index);
      }
      // Zones absent from the array are switched to the disabled state.
      for (int i = 0; i < _captureZones.Length; i++)
      {
        if (_enabledIndex.Contains(i))
        {
          continue;
        }
        _captureZones[i].SetDisabledState();
      }
    }
  }
}
