/*
 * Runs a squad leave request as a hangar API task: it passes the squad id and the finish callback
 * to SquadResources.Leave, and sends errors through the base task's OnError.
 */
using System;
using Game.Core;
using BattleMechs.Client;

public class LeaveSquadTask : HangarApiTask
{
    private string squadId;
    private SquadResources squadAPI;
    private Action onFinish;

    public LeaveSquadTask(string squadId, SquadResources squadAPI, Action onFinish, Action onError) : base(onError)
    {
        this.squadId = squadId;
        this.squadAPI = squadAPI;
        this.onFinish = onFinish ?? (() => { });
    }

    protected override Holder ExecuteApiCall()
    {
        if (squadAPI == null)
            return null;

        return squadAPI.Leave(squadId, onFinish, OnError);
    }

}
