/*
 * Holds the latest laboratory state from the server, along with the state it replaced. Each REST
 * call stores the returned message through Apply before calling onSuccess with it. Paid actions
 * also apply the message to the wallet, and List and AddSimple reschedule the laboratory badge
 * updates from the research timers.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client;
using BattleMechs.Client.Message;
using Game.Core;
using Scripts.Utils;

public class LaboratoryService : Service
{
    /// <summary>
    /// The state replaced by the most recent Apply; null until the first Apply.
    /// </summary>
    public LaboratoryMessage prevLaboratoryState;
    public LaboratoryMessage laboratoryState = new LaboratoryMessage();

    public override void Begin()
    {
    }

    public override void End()
    {
    }

    public Holder AddPremium(int price, Action<LaboratoryMessage> onSuccess, ErrorCallback onError, string source)
    {
        // The wallet is updated first, then the state, so onSuccess sees both updated; onSuccess
        // is invoked without a null check.
        return RestApiClient.LabResource.AddPremium(price, source, delegate(LaboratoryMessage laboratoryMessage)
        {
            MenuContext.Wallet.Apply(laboratoryMessage);
            Apply(laboratoryMessage);
            onSuccess.Invoke(laboratoryState);
        }, onError);
    }

    public Holder AddBoost(long researchId, Action<LaboratoryMessage> onSuccess, ErrorCallback onError, string source)
    {
        return RestApiClient.LabResource.Boost(researchId, source, delegate(LaboratoryMessage laboratoryMessage)
        {
            MenuContext.Wallet.Apply(laboratoryMessage);
            Apply(laboratoryMessage);
            onSuccess.Invoke(laboratoryState);
        }, onError);
    }

    public Holder AbsorbResearch(long researchId, Action<LaboratoryMessage> onSuccess, ErrorCallback onError)
    {
        return RestApiClient.LabResource.Absorb(researchId, delegate(LaboratoryMessage laboratoryMessage)
        {
            MenuContext.Wallet.Apply(laboratoryMessage);
            Apply(laboratoryMessage);
            onSuccess.Invoke(laboratoryState);
        }, onError);
    }

    public void Apply(LaboratoryMessage laboratoryMessage)
    {
        prevLaboratoryState = laboratoryState;
        laboratoryState = laboratoryMessage;
    }

    /// <summary>
    /// Unlike the paid calls, this doesn't apply the message to the wallet, but it does reschedule
    /// the badge updates.
    /// </summary>
    public Holder List(Action<LaboratoryMessage> onSuccess, ErrorCallback onError)
    {
        return RestApiClient.LabResource.GetLab(delegate(LaboratoryMessage laboratoryMessage)
        {
            this.Apply(laboratoryMessage);
            RestartBadgeSheduledUpdates(laboratoryMessage);
            onSuccess.Invoke(laboratoryState);
        }, onError);
    }

    public Holder AddSimple(int price, Action<LaboratoryMessage> onSuccess, ErrorCallback onError, string source)
    {
        return RestApiClient.LabResource.AddSimple(price, source, delegate(LaboratoryMessage laboratoryMessage)
        {
            MenuContext.Wallet.Apply(laboratoryMessage);
            Apply(laboratoryMessage);
            RestartBadgeSheduledUpdates(laboratoryMessage);
            onSuccess.Invoke(laboratoryState);
        }, onError);

    }

    /// <summary>
    /// Replaces every Laboratory badge update point with one point per research, at remainingTime
    /// divided by 1000. For example, a remainingTime of 90000 gives a point at 90.
    /// </summary>
    private void RestartBadgeSheduledUpdates(LaboratoryMessage laboratoryMessage)
    {
        MenuContext.BadgesUpdateService.RemoveUpdatePoints("Laboratory");
        var researchInfos = new List<ResearchInfo>(laboratoryMessage.researches);
        for (int i = 0; i < researchInfos.Count; i++)
        {
            MenuContext.BadgesUpdateService.AddUpdatePoint(researchInfos[i].remainingTime / 1000f, "Laboratory");
        }
    }
}
