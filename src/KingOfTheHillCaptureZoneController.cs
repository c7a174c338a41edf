/*
 * Tracks one zone's capture progress as a value from -1 to 1, where negative means team 0 and
 * positive means team 1, and turns its changes into ZoneState transitions. Incoming server values
 * go through SetState, which posts mail messages for pool, value and state changes. It also
 * mirrors the result onto the linked CaptureZone's visual state. The zone shows friend or enemy
 * colours by comparing the owning team with the local team index given at construction.
 */
using Game.Actor;
using Game.Mail;
using Game.Team;

using UnityEngine;

public class KingOfTheHillCaptureZoneController : ICaptureZoneController
{
    public KingOfTheHillCaptureZoneController(int teamIndex, int id, CaptureZone captureZone)
    {
        _ownerTeamIndex = teamIndex;
        Id = id;
        _captureZone = captureZone;
        // Links back to the zone so it can report this controller's Id.
        _captureZone.controller = this;
    }

    public ZoneState State
    {
        get { return _state; }
    }

    public int Id { get; private set; }
    public float PoolState { get; private set; }

    public string Name
    {
        get { return _captureZone.name; }
    }

    public CaptureZone captureZone
    {
        get { return _captureZone; }
    }


    public float CaptureValue { get; private set; }

    public bool CanBeCaptured
    {
        get { return State != ZoneState.Next && State != ZoneState.Disabled; }
    }

    public bool IsCaptured
    {
        get { return State == ZoneState.Captured || State == ZoneState.DuringSteal; }
    }


    public bool IsActorInZone(IActor actor)
    {
        return true;
    }

    public bool RemoveActor(ITeamMember teamActor, Team team)
    {
        return true;
    }

    public void Destroy()
    {
    }

    public void Update(float dt)
    {
        
    }

    public int GetTeamOwnerId()
    {
        // Values within epsilon of zero have no owner; -0.3 gives team 0 and 0.3 gives team 1.
        if (Mathf.Abs(CaptureValue) <= Mathf.Epsilon)
        {
            return -1;
        }

        return CaptureValue < 0 ? 0 : 1;
    }

    public void SetDisabledState()
    {
        SetState(ZoneState.Disabled, 0);
        _captureZone.state = CaptureZone.State.Disabled;
    }

    public void SetState(float captureVal, bool captured, bool activated, float poolState)
    {
        // A pool change is announced even when the rest of the update is ignored.
        if (Mathf.Abs(PoolState - poolState) > Mathf.Epsilon)
        {
            PoolState = poolState;
            MailMessenger.AddMessageToInbox(new ZonePoolStateChangedMessage(this));
        }

        if (!activated)
        {
            // An inactive zone becomes Next and ignores the capture value.
            SetState(ZoneState.Next, -1);
            _captureZone.state = CaptureZone.State.Next;
            return;
        }

        // Coming out of Next or Disabled, the value is taken as is and the zone starts Neutral
        // without going through the capture rules.
        if (_state == ZoneState.Next || _state == ZoneState.Disabled)
        {
            CaptureValue = captureVal;
            MailMessenger.AddMessageToInbox(new ZoneCapturingValueChangedMessage(this));

            SetState(ZoneState.Neutral, -1);
            _captureZone.state = CaptureZone.State.Neutral;
        }
        else
            SetState(captureVal, captured);
    }

    public void SetState(float captureVal, bool captured)
    {
        if (Mathf.Abs(captureVal - CaptureValue) <= Mathf.Epsilon)
            return;

        // Updates are ignored while the value stays at or beyond full capture on the same side.
        if ((CaptureValue >= 1 && captureVal >= 1) || (CaptureValue <= -1 && captureVal <= -1))
        {
            return;
        }

        // Disable zone if pool state is 0
        if (Mathf.Abs(PoolState) <= Mathf.Epsilon)
        {
            SetState(ZoneState.Disabled, 0);
            _captureZone.state = CaptureZone.State.Disabled;
            return;
        }

        float prevVal = CaptureValue;
        CaptureValue = Mathf.Clamp(captureVal, -1, 1);
        // A sign change means the zone crossed to the other team, so it is reset to Neutral first.
        // Going from 0.4 to -0.2, it becomes Neutral here and then DuringCapture for team 0 below.
        if (prevVal*CaptureValue < 0)
        {
            SetState(ZoneState.Neutral, -1);
            _captureZone.state = CaptureZone.State.Neutral;
        }

        if (Mathf.Abs(captureVal) <= Mathf.Epsilon)
        {
            // Reaching zero during a steal reports Stolen before returning to Neutral, with team 1
            // when the previous value was negative and team 0 otherwise.
            if (State == ZoneState.DuringSteal)
                SetState(ZoneState.Stolen, prevVal < 0 ? 1 : 0);

            SetState(ZoneState.Neutral, -1);
            _captureZone.state = CaptureZone.State.Neutral;
        }
        else if (Mathf.Abs(captureVal) >= 1)
        {
            var teamId = GetTeamOwnerId();
            SetState(ZoneState.Captured, teamId);
            // Shows friends when the owning team equals the local team index, so a value of -1
            // shows friend colours only for team 0.
            _captureZone.state = teamId == _ownerTeamIndex ? CaptureZone.State.CapturedByFriends : CaptureZone.State.CapturedByEnemies;
        }
        else if (Mathf.Abs(captureVal) < 1)
        {
            if (State == ZoneState.Captured)
            {
                // Losing ground on a captured zone starts a steal, reported with the team opposite
                // the current owner.
                var teamId = GetTeamOwnerId() == 1 ? 0 : 1;
                SetState(ZoneState.DuringSteal, teamId);
            }
            else if (State == ZoneState.Neutral)
            {
                SetState(ZoneState.DuringCapture, GetTeamOwnerId());
            }
        }

        MailMessenger.AddMessageToInbox(new ZoneCapturingValueChangedMessage(this));
    }

    void SetState(ZoneState zoneState, int teamId)
    {
        // Repeated requests for the current state post no message.
        if (_state == zoneState)
        {
            return;
        }

        _state = zoneState;
        MailMessenger.AddMessageToInbox(new ZoneStateChanged(this, teamId));
    }

    private int _ownerTeamIndex;
    private CaptureZone _captureZone;

    /// <summary>
    /// Starts Disabled, so the first activated SetState takes the value directly and goes Neutral.
    /// </summary>
    private ZoneState _state = ZoneState.Disabled;


}
