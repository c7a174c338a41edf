/*
 * Fetches the full list of league divisions from LeagueResource, using the shared Request base
 * class for retries: up to maxTryCount tries, 3 by default, with the timeout sequence below.
 */
using System;
using System.Collections.Generic;
using BattleMechs.Client.Api.V1.Leagues;
using static BattleMechs.Client.RestApiClient;
using Game.Core;
using Game.Requests;

public class DivisionsRequest : Request<List<DivisionInfo>, DivisionsRequest>
{
    /// <summary>
    /// Timeout sequence handed to the base Request; how each value is applied is decided there.
    /// </summary>
    private static readonly float[] Timeouts = {1f, 3f, 5f, 10f};

    public DivisionsRequest(OnSuccess onSuccess, OnFailure onFailure = null, int maxTryCount = 3)
        : base(onSuccess, onFailure, maxTryCount, Timeouts)
    {
    }

    protected override Holder DoRequest(Action<List<DivisionInfo>> onSuccess, BattleMechs.Client.ErrorCallback onFailure)
    {
        return LeagueResource.GetDivisions(onSuccess, onFailure);
    }
}
