/*
 * Holds king-of-the-hill rules for two teams: the zone controllers, per-team scores and the win
 * check. Assigning captureZones builds one local or remote controller per zone, depending on
 * Strategy. Update advances each controller and then adds score for the zones each team holds.
 * Zone states and scores are packed into longs for network sync and unpacked on the receiving
 * side.
 */
using System;

using Game.Core;
using Game.Match;
using Game.Team;

using UnityEngine;

public class KOHGame
{
    public enum WorkStrategy
    {
        Undefined, ServerControlsZones, ClientControlsZones,
    }

    public enum FinishReason
    {
        None = 0,
        Kills = 1,
        Timeout = 2,
        Scores = 3,
        Busy = 4,
        Banned = 5,
        ConnectionIssues = 6,
    }

    public event Action<int, int> TeamScoreChangedEvent;

    public Team team;
    public WorkStrategy Strategy { get; set; }
    public FinishReason finishReason { get; set; }
    public int winScore = 100;
    public int perPointRatio = 1;   // Number of points per second for 1 zones

    /// <summary>
    /// Scores indexed by team 0 and 1, kept as floats so small per-frame gains accumulate; readers
    /// truncate them to int.
    /// </summary>
    private float[] _scores = new float[2];
    private ICaptureZoneController[] _captureZones;
    private CaptureZone[] _captureZoneObjects;

    public CaptureZone[] captureZones
    {
        get
        {
            return _captureZoneObjects;
        }

        // Strategy must be set before assigning. In server mode team must be set too, because the
        // remote controllers take team.index. A null value clears the zone objects but keeps the
        // previous controllers array.
        set
        {
            _captureZoneObjects = value;
            if (value == null)
                return;

            if (Strategy == WorkStrategy.ClientControlsZones)
                _captureZones = new LocalCaptureZoneController[value.Length];
            else
                _captureZones = new RemoteCaptureZoneController[value.Length];

            for (var i = 0; i < _captureZoneObjects.Length; i++)
            {
                var zone = _captureZoneObjects[i];
                if (Strategy == WorkStrategy.ClientControlsZones)
                {
                    _captureZones[i] = new LocalCaptureZoneController(this, i, zone);
                }
                else
                {
                    _captureZones[i] = new RemoteCaptureZoneController(team.index, i, zone);
                }
            }
        }
    }

    public ICaptureZoneController[] captureZoneControllers
    {
        get { return _captureZones; }
    }

    /// <summary>
    /// team.index must be 0 or 1, matching the two slots in _scores.
    /// </summary>
    public int friendsScore
    {
        get { return (int) _scores[team.index]; }
    }

    public int foesScore
    {
        get { return (int) _scores[1 - team.index]; }
    }

    public void ResetScores()
    {
        for (var i = 0; i < _scores.Length; i++)
            _scores[i] = 0;
    }

    public void MatchFinalize()
    {
        if (_captureZones == null)
            return;

        foreach (var captureZone in _captureZones)
        {
            captureZone.Destroy();
        }
    }

    public void RemoveActor(ITeamMember teamActor, Team team)
    {
        if (_captureZones == null)
            return;

        // Stops at the first controller that reports it removed the actor.
        foreach (var captureZone in _captureZones)
        {
            var actorRemoved = captureZone.RemoveActor(teamActor, team);
            if (actorRemoved)
                break;
        }
    }

    /// <summary>
    /// Score i is truncated and stored in bits 16*i to 16*i+15: scores 37 and 100 pack to 37 | (100
    /// &lt;&lt; 16) = 6553637.
    /// </summary>
    public long GetPackedScores()
    {
        long packedScores = 0;
        for (int i = 0; i < _scores.Length; i++)
        {
            packedScores |= ((uint) _scores[i]) << (i*16);
        }

        return packedScores;
    }

    public void SetPackedScores(long packedScores)
    {
        for (int i = 0; i < _scores.Length; i++)
        {
            // Masks each 16-bit field back out and raises TeamScoreChangedEvent for each team,
            // without checking whether the value changed.
            _scores[i] = (int) ((packedScores >> (i*16)) & 0xffff);

            if (TeamScoreChangedEvent != null)
                TeamScoreChangedEvent(i, (int) _scores[i]);
        }
    }

    /// <summary>
    /// Packs one zone into six bits: bit 5 is captured, bit 4 is set for a negative value, and bits
    /// 0-3 hold the magnitude scaled to 0..15. A value of -0.5 that is not captured gives magnitude
    /// 7 and side 1, so 0b010111.
    /// </summary>
    long GetStatePackedZoneValue(ICaptureZoneController cz)
    {
        var magnitude = (uint) (Mathf.Abs(cz.CaptureValue) * 15);
        var side = (uint) (cz.CaptureValue < 0 ? 1 : 0);
        var captured = (uint) (cz.IsCaptured ? 1 : 0);

        long state = 0;
        state |= captured << 5;
        state |= side << 4;
        state |= magnitude;

        return state;
    }

    public void ApplyPackedZoneState(ICaptureZoneController cz, long packedState)
    {
        // Reverses the packing at quantised precision: 0b010111 becomes -7/15, about -0.467, so
        // the receiver sees a value close to but not equal to the sender's -0.5.
        var side = (packedState & 0x10) != 0 ? -1 : 1;
        var captured = (packedState & 0x20) != 0;
        var magnitude = (float) (packedState & 0xF) / 15;

        cz.SetState(magnitude*side, captured);
    }

    public long GetPackedZoneStates()
    {
        long packedStates = 0;
        if (_captureZones != null)
        {
            for (int i = 0; i < _captureZones.Length; i++)
            {
                // Zone i occupies bits 6*i to 6*i+5.
                packedStates |= GetStatePackedZoneValue(_captureZones[i]) << (i*6);
            }
        }

        return packedStates;
    }

    public void ApplyPackedZoneStates(long packedStates)
    {
        if (_captureZones == null)
            return;

        for (int i = 0; i < _captureZones.Length; i++)
        {
            var packedState = (packedStates >> (i*6)) & 0x3F;
            ApplyPackedZoneState(_captureZones[i], packedState);
        }
    }

    public MatchState CheckWinByScoreCondition(bool force, FinishReason reason)
    {
        var state = MatchState.InProgress;
        // force ends the match on the current scores even if neither team has reached winScore.
        if (force || _scores[0] >= winScore || _scores[1] >= winScore)
        {
            int other = 1 - team.index;
            // Results are from this client's team view: with team index 1 and scores of 100 to 80,
            // the result is Defeat. Every branch records the given reason.
            if (_scores[0] == _scores[1])
            {
                finishReason = reason;
                state = MatchState.Draw;
            }
            else if (_scores[team.index] > _scores[other])
            {
                finishReason = reason;
                state = MatchState.Victory;
            }
            else
            {
                finishReason = reason;
                state = MatchState.Defeat;
            }
        }

        return state;
    }

    /// <summary>
    /// Zones update before scores, so ownership changes made in this step already count toward this
    /// step's score.
    /// </summary>
    public void Update(float dt)
    {
        UpdateZones(dt);
        UpdateScores(dt);
    }

    void UpdateZones(float dt)
    {
        if (_captureZones == null)
            return;

        foreach (var captureZone in _captureZones)
        {
            captureZone.Update(dt);
        }
    }

    void UpdateScores(float dt)
    {
        int weCount = 0;
        int otherCount = 0;
        if (_captureZones != null)
        {
            for (int i = 0; i < _captureZones.Length; i++)
            {
                var zone = _captureZones[i];
                // A negative id means nobody holds the zone, so it adds nothing.
                int teamId = zone.GetTeamOwnerId();
                if (teamId < 0)
                    continue;

                weCount += teamId == 0 ? 1 : 0;
                otherCount += teamId == 1 ? 1 : 0;
            }
        }

        // Each held zone earns more while its holder leads on zone count. With 3 zones against 1,
        // a ratio of 1 and dt of 0.5, team 0 gains 3*(2+1)*0.5 = 4.5 and team 1 gains 1*(0+1)*0.5
        // = 0.5.
        _scores[0] += weCount*(Mathf.Max(0, weCount - otherCount) + 1)*perPointRatio*dt;
        _scores[1] += otherCount*(Mathf.Max(0, otherCount - weCount) + 1)*perPointRatio*dt;

        // Both teams are reported on every update, even when the truncated score is unchanged.
        if (TeamScoreChangedEvent != null)
        {
            TeamScoreChangedEvent(0, (int) _scores[0]);
            TeamScoreChangedEvent(1, (int) _scores[1]);
        }
    }
}
